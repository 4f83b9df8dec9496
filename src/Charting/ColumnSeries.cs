/*
 * Draws one vertical line per data item: each item in ItemsSource is read by reflection through
 * DependentValuePath and IndependentValuePath, mapped to plot coordinates by the two axes, and
 * stroked from that point down to the element's bottom edge. Changing the source, either path or
 * either axis rebuilds the point list and asks for a redraw. Each render recomputes the
 * coordinates, draws, then sets CurrentData to the item nearest the last mouse position. The
 * nearest-point queries compare against the coordinates stored by the last render, so they see
 * positions from before any later axis change until the next render runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuadeRia.Common.Utils;

namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// A WPF element that paints in OnRender; every input is a dependency property whose change
    /// callback keeps _dataPoints in step with it.
    /// </summary>
    public class ColumnSeries : FrameworkElement, ISeries
    {
        /// <summary>
        /// Swapping the source rewires collection-change notifications and rebuilds the points
        /// through OnItemsSourceChanged.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty
            = DependencyProperty.Register("ItemsSource",
                                         typeof (IEnumerable),
                                         typeof (ColumnSeries),
                                         new UIPropertyMetadata(null, OnItemsSourceChanged));
        public static readonly DependencyProperty DependentValuePathProperty
            = DependencyProperty.Register("DependentValuePath",
                                         typeof (string),
                                         typeof (ColumnSeries),
                                         new UIPropertyMetadata(null, OnDependentValuePathChanged));
        public static readonly DependencyProperty IndependentValuePathProperty
            = DependencyProperty.Register("IndependentValuePath",
                                         typeof (string),
                                         typeof (ColumnSeries),
                                         new UIPropertyMetadata(null, OnIndependentValuePathChanged));
        /// <summary>
        /// AffectsRender makes a new brush or thickness redraw the element without rebuilding the
        /// data points.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty
            = DependencyProperty.Register("LineColor",
                                         typeof (Brush),
                                         typeof (ColumnSeries),
                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty LineThicknessProperty
                    = DependencyProperty.Register("LineThickness",
                                 typeof(double),
                                 typeof(ColumnSeries),
                                 new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Both axes share OnAxisChanged, and the points are built only once both axes are set.
        /// </summary>
        public static readonly DependencyProperty DependentAxisProperty
            = DependencyProperty.Register("DependentAxis",
                                          typeof (AxisBase),
                                          typeof (ColumnSeries),
                                          new UIPropertyMetadata(null, OnAxisChanged));
        public static readonly DependencyProperty IndependentAxisProperty
            = DependencyProperty.Register("IndependentAxis",
                                          typeof(AxisBase),
                                          typeof(ColumnSeries),
                                          new UIPropertyMetadata(null, OnAxisChanged));
        /// <summary>
        /// Has no change callback; updateCurrentData writes it on every render and on every
        /// SetMousePosition call.
        /// </summary>
        public static readonly DependencyProperty CurrentDataProperty
                    = DependencyProperty.Register("CurrentData",
                                 typeof(object),
                                 typeof(ColumnSeries),
                                 new UIPropertyMetadata(null));

        /// <summary>
        /// Raised by the ItemsSourceDependentValueRange setter, which getDataPoints reaches through
        /// updateDependentValueRange after each rebuild.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Common.Range<IComparable>> ItemsSourceDependentValueRangeChanged;

        /// <summary>
        /// Holds one property pair per runtime item type, so a source of mixed types gets one entry
        /// per type; both path callbacks clear it because the entries were found by the old path
        /// names.
        /// </summary>
        protected Dictionary<Type, BindingPropertyInfo> _typeMembersCache = new Dictionary<Type, BindingPropertyInfo>();
        /// <summary>
        /// Rebuilt whole by getDataPoints; PlotAreaCoordinate is filled later, during OnRender.
        /// </summary>
        protected List<DataPoint> _dataPoints = new List<DataPoint>();

        static ColumnSeries()
        {
            // Hit testing is off, so the element gets no mouse input of its own; the mouse
            // position reaches it only through SetMousePosition.
            FocusVisualStyleProperty.OverrideMetadata(typeof(ColumnSeries), new FrameworkPropertyMetadata(null));
            SnapsToDevicePixelsProperty.OverrideMetadata(typeof(ColumnSeries), new FrameworkPropertyMetadata(true));
            IsHitTestVisibleProperty.OverrideMetadata(typeof(ColumnSeries), new FrameworkPropertyMetadata(false));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Coordinates are worked out here and not when the data is loaded, so each render uses
            // what the axes return at that moment; the drawing and the nearest-item lookup after
            // it both read these coordinates, so the order matters.
            calculateDataPointsPlotAreaCoordinate();
            drawDataLine(drawingContext);
            updateCurrentData();
        }
        protected void drawDataLine(DrawingContext drawingContext)
        {
            if (_dataPoints == null || _dataPoints.Count == 0)
            {
                return;
            }

            // LineColor has no default and may be null; the pen is built as set.
            var pen = new Pen(LineColor, LineThickness);

            var points =(from dp in _dataPoints
                           select dp.PlotAreaCoordinate);

            Point end;
            // Only X comes from the point, so each line runs straight down: a point at (40, 120)
            // in a 300-high element gives a line to (40, 300).
            foreach (var point in points)
            {
                end = new Point(point.X, RenderSize.Height);
                QuadeRia.Common.Utils.DrawingHelper.DrawLine(drawingContext, point, end, pen);
            }
        }

        protected void getDataPoints()
        {
            // Clearing first means a missing path, source or axis leaves the series empty, and
            // nothing is drawn.
            _dataPoints.Clear();

            if (ItemsSource == null || 
                String.IsNullOrEmpty(DependentValuePath) || 
                String.IsNullOrEmpty(IndependentValuePath) || 
                DependentAxis == null || 
                IndependentAxis == null)
            {
                return;
            }

            foreach (var o in ItemsSource)
            {
                // Null items are skipped and make no point.
                if (o != null)
                {
                    Type type = o.GetType();
                    // Throws when the item's type lacks either named property, so one such item
                    // stops the whole rebuild.
                    var info = getPropertyInfo(type);
                    object dependentValue = info.DependentProperty.GetValue(o, null);
                    object independentValue = info.IndependentProperty.GetValue(o, null);
                    // A value that is not IComparable is stored as null through the as cast; the
                    // item itself is kept in Data so CurrentData can hand it back.
                    var dp = new DataPoint {DependentValue = dependentValue as IComparable, IndependentValue = independentValue as IComparable, Data = o};
                    _dataPoints.Add(dp);
                }
            }

            // Runs only after the list is complete, so listeners of the range event see the new
            // data.
            updateDependentValueRange();
        }
        private void calculateDataPointsPlotAreaCoordinate()
        {
            if (_dataPoints == null)
            {
                return;
            }

            foreach (var dp in _dataPoints)
            {
                calculateDataPointPlotAreaCoordinate(dp);
            }
        }
        private void calculateDataPointPlotAreaCoordinate(DataPoint dp)
        {
            // With no axis the point's earlier coordinate is left as it was.
            if (IndependentAxis == null || DependentAxis == null)
            {
                return;
            }

            double x = 0;
            double y = 0;

            // Any orientation pair other than Y/X or X/Y leaves both values 0, so the point is
            // placed at (0, 0).
            if (DependentAxis.Orientation == AxisOrientation.Y && IndependentAxis.Orientation == AxisOrientation.X)
            {
                y = DependentAxis.GetPositionByValue(dp.DependentValue);
                x = IndependentAxis.GetPositionByValue(dp.IndependentValue);
            }
            else if (DependentAxis.Orientation == AxisOrientation.X && IndependentAxis.Orientation == AxisOrientation.Y)
            {
                x = DependentAxis.GetPositionByValue(dp.DependentValue);
                y = IndependentAxis.GetPositionByValue(dp.IndependentValue);
            }

            dp.PlotAreaCoordinate = new Point(x, y);
        }

        /// <summary>
        /// Looks up both properties once per runtime type and caches them; later items of the same
        /// type reuse that entry without reflection.
        /// </summary>
        protected BindingPropertyInfo getPropertyInfo(Type type)
        {
            if (_typeMembersCache.ContainsKey(type))
            {
                return _typeMembersCache[type];
            }

            PropertyInfo memberInfo;
            PropertyInfo independentMemberInfo;

            // Type.GetProperty(string) finds only public properties with exactly that name.
            memberInfo = type.GetProperty(DependentValuePath);
            independentMemberInfo = type.GetProperty(IndependentValuePath);

            if (memberInfo == null || independentMemberInfo == null)
            {
                // A type missing either property is not cached, so the next item of that type
                // throws again.
                throw new Exception();
            }
            else
            {
                var info = new BindingPropertyInfo {DependentProperty = memberInfo, IndependentProperty = independentMemberInfo};
                _typeMembersCache.Add(type, info);
                return info;
            }
        }

        /// <summary>
        /// Starts as 0 to 0, the same value used for an empty series.
        /// </summary>
        private Common.Range<IComparable> _itemsSourceDependentValueRange = new Common.Range<IComparable>(0D, 0D);

        public Common.Range<IComparable> ItemsSourceDependentValueRange
        {
            get
            {
                return _itemsSourceDependentValueRange;
            }
            set
            {
                // A value that compares equal raises no event.
                if (value == _itemsSourceDependentValueRange)
                {
                    return;
                }

                var oldValue = _itemsSourceDependentValueRange;
                _itemsSourceDependentValueRange = value;
                if (ItemsSourceDependentValueRangeChanged != null)
                {
                    ItemsSourceDependentValueRangeChanged(this, new RoutedPropertyChangedEventArgs<Common.Range<IComparable>>(oldValue, value));
                }
            }
        }

        /// <summary>
        /// Works out the range of dependent values and hands it to the property setter, which may
        /// raise ItemsSourceDependentValueRangeChanged.
        /// </summary>
        private void updateDependentValueRange()
        {
            if (_dataPoints.Count == 0)
            {
                ItemsSourceDependentValueRange = new Common.Range<IComparable>(0D, 0D);
                return;
            }

            IComparable min = (from p in _dataPoints select p.DependentValue).Min();
            IComparable max = (from p in _dataPoints select p.DependentValue).Max();
            ItemsSourceDependentValueRange = new Common.Range<IComparable>(Convert.ToDouble(min), Convert.ToDouble(max));
        }
        

        protected void updateCurrentData()
        {
            // Before any SetMousePosition call the position is the default (0, 0).
            CurrentData = GetNearestDataOnPosition(_mousePosition);
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ColumnSeries)o).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);
        }

        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Detaching from the old collection stops its later changes from rebuilding this
            // series.
            if (oldValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)oldValue).CollectionChanged -= itemsSourceCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)newValue).CollectionChanged += itemsSourceCollectionChanged;
            }

            // A change to the source rebuilds the points at once, whether or not it raises
            // collection changes.
            getDataPoints();
            InvalidateVisual();
        }

        private void itemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change, even to one item, rebuilds the whole list and redraws.
            getDataPoints();
            InvalidateVisual();
        }

        public string DependentValuePath
        {
            get { return (string)GetValue(DependentValuePathProperty); }
            set { SetValue(DependentValuePathProperty, value); }
        }
        private static void OnDependentValuePathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ColumnSeries)o).OnDependentValuePathChanged(e);
        }

        protected virtual void OnDependentValuePathChanged(DependencyPropertyChangedEventArgs e)
        {
            // Clearing comes before the rebuild, so no item is read through a property looked up
            // by the old path.
            _typeMembersCache.Clear();
            getDataPoints();
            InvalidateVisual();
        }
        public string IndependentValuePath
        {
            get { return (string)GetValue(IndependentValuePathProperty); }
            set { SetValue(IndependentValuePathProperty, value); }
        }
        private static void OnIndependentValuePathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ColumnSeries)o).OnIndependentValuePathChanged(e);
        }

        protected virtual void OnIndependentValuePathChanged(DependencyPropertyChangedEventArgs e)
        {
            _typeMembersCache.Clear();
            getDataPoints();
            InvalidateVisual();
        }

        public Brush LineColor
        {
            get { return (Brush)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        public double LineThickness
        {
            get { return (double)GetValue(LineThicknessProperty); }
            set { SetValue(LineThicknessProperty, value); }
        }
        private static void OnAxisChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ColumnSeries)o).getDataPoints();
            ((ColumnSeries)o).InvalidateVisual();
        }
        public AxisBase DependentAxis
        {
            get { return (AxisBase)GetValue(DependentAxisProperty); }
            set { SetValue(DependentAxisProperty, value); }
        }
        public AxisBase IndependentAxis
        {
            get { return (AxisBase)GetValue(IndependentAxisProperty); }
            set { SetValue(IndependentAxisProperty, value); }
        }
        public object CurrentData
        {
            get { return GetValue(CurrentDataProperty); }
            set { SetValue(CurrentDataProperty, value); }
        }


        /// <summary>
        /// Returns the point with the smallest X to the right of the given position, then one at
        /// that position, and only then the nearest on the left. X values are rounded to two
        /// decimals first, so a point at 12.004 counts as being at 12.0.
        /// </summary>
        public DataPoint GetNearestRightDataPoint(Point point)
        {
            if (_dataPoints == null || _dataPoints.Count == 0)
            {
                return null;
            }

            var x = Math.Round(point.X, 2);

            var seriesWhereGreaterThanX = from dp in _dataPoints
                                          where Math.Round(dp.PlotAreaCoordinate.X, 2) > x
                                          orderby dp.PlotAreaCoordinate.X
                                          select dp;

            var rightDataPoint = seriesWhereGreaterThanX.FirstOrDefault();

            if (rightDataPoint != null)
            {
                return rightDataPoint;
            }

            var dataPointOnPosition = GetDataPointOnPosition(point);

            if (dataPointOnPosition != null)
            {
                return dataPointOnPosition;
            }

            // Reached only when no point lies right of or at x, so the left search is the one left
            // to try.
            return GetNearestLeftDataPoint(point);
        }
        /// <summary>
        /// Mirrors GetNearestRightDataPoint: the largest X to the left first, then a point at the
        /// same X, then the nearest on the right.
        /// </summary>
        public DataPoint GetNearestLeftDataPoint(Point point)
        {
            if (_dataPoints == null || _dataPoints.Count == 0)
            {
                return null;
            }

            var x = Math.Round(point.X, 2);

            var seriesWhereLessThanX = from dp in _dataPoints
                                       where Math.Round(dp.PlotAreaCoordinate.X, 2) < x
                                       orderby dp.PlotAreaCoordinate.X
                                       select dp;

            // The list is sorted by ascending X, so its last entry is the closest point on the
            // left.
            var leftDataPoint = seriesWhereLessThanX.LastOrDefault();

            if (leftDataPoint != null)
            {
                return leftDataPoint;
            }

            var dataPointOnPosition = GetDataPointOnPosition(point);

            if (dataPointOnPosition != null)
            {
                return dataPointOnPosition;
            }

            return GetNearestRightDataPoint(point);
        }
        /// <summary>
        /// Returns the first point in list order whose rounded X matches; an empty list gives null
        /// through FirstOrDefault.
        /// </summary>
        public DataPoint GetDataPointOnPosition(Point point)
        {
            if (_dataPoints == null)
            {
                return null;
            }

            var x = Math.Round(point.X, 2);

            var seriesWhereEqualesToX = from dp in _dataPoints
                                        where Math.Round(dp.PlotAreaCoordinate.X, 2) == x
                                        select dp;

            return seriesWhereEqualesToX.FirstOrDefault();
        }

        /// <summary>
        /// Returns the source item, not the DataPoint: an exact X match first, else the closer of
        /// the nearest left and right points.
        /// </summary>
        public object GetNearestDataOnPosition(Point point)
        {
            var dataPointOnPosition = GetDataPointOnPosition(point);
            if (dataPointOnPosition != null)
            {
                return dataPointOnPosition.Data;
            }

            var x = Math.Round(point.X, 2);

            var seriesWhereLessThenX = (from dp in _dataPoints
                                       where Math.Round(dp.PlotAreaCoordinate.X, 2) < x
                                       orderby dp.PlotAreaCoordinate.X
                                       select dp);

            var seriesWhereGreatherThenX = from dp in _dataPoints
                                          where Math.Round(dp.PlotAreaCoordinate.X, 2) > x
                                          orderby dp.PlotAreaCoordinate.X
                                          select dp;
            
            var leftDataPoint = seriesWhereLessThenX.LastOrDefault();
            var rightDataPoint = seriesWhereGreatherThenX.FirstOrDefault();

            if (leftDataPoint != null && rightDataPoint != null)
            {
                var pos = leftDataPoint.PlotAreaCoordinate;
                // Distances use the unrounded coordinates, and a tie goes left because the test is
                // strict: with neighbours at 10 and 20, a query at 15 gives the left item and one
                // at 16 gives the right.
                if (point.X - pos.X > rightDataPoint.PlotAreaCoordinate.X - point.X)
                {
                    return rightDataPoint.Data;
                }
                else
                {
                    return leftDataPoint.Data;
                }
            }
            else if (leftDataPoint == null && rightDataPoint != null)
            {
                return rightDataPoint.Data;
            }
            else if (leftDataPoint != null && rightDataPoint == null)
            {
                return leftDataPoint.Data;
            }

            // Reached only when no point is at, left of or right of x, for example on an empty
            // series.
            return null;
        }

        /// <summary>
        /// Stored so that each render can recompute CurrentData against the newly placed points.
        /// </summary>
        protected Point _mousePosition;
        /// <summary>
        /// Updates CurrentData at once from the coordinates of the last render, without asking for
        /// a redraw.
        /// </summary>
        public void SetMousePosition(Point position)
        {
            _mousePosition = position;
            updateCurrentData();
        }

    }
}
