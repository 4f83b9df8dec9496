/*
 * Turns a bound collection into a line plot. For each non-null item it reads X and Y values by
 * reflection, using the two value paths, and stores them as data points. The two axes give those
 * points plot coordinates at render time. A change to the source, the paths or the axes rebuilds
 * the point list. Every render recomputes coordinates, draws a curve through them in source order
 * and refreshes CurrentData, the data item whose point lies nearest in X to the mouse position
 * handed in from outside. The minimum and maximum dependent values are published through
 * ItemsSourceDependentValueRange and its change event.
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

namespace QuadeRia.Controls.Charting
{
    public class LineSeries: FrameworkElement,ISeries
    {

        #region events
        /// <summary>
        /// Raised by the range setter with the old and new range, whenever a rebuild produces a
        /// range different from the current one.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Common.Range<IComparable>> ItemsSourceDependentValueRangeChanged;
        #endregion

        #region Protected Members
        /// <summary>
        /// Property lookups keyed by each item's runtime type, so reflection runs once per type.
        /// The cache is cleared whenever either value path changes, since its entries belong to the
        /// old paths.
        /// </summary>
        protected Dictionary<Type, BindingPropertyInfo> _typeMembersCache=new Dictionary<Type,BindingPropertyInfo>();
        /// <summary>
        /// Points kept in the order the source enumerates them. generateDataPoints rebuilds the
        /// list wholesale, and each render fills in the coordinates.
        /// </summary>
        protected List<DataPoint> _dataPoints=new List<DataPoint>();
        /// <summary>
        /// Starts at 0 to 0, the same value updateDependentValueRange sets when the point list is empty.
        /// </summary>
        private Common.Range<IComparable> _itemsSourceDependentValueRange=new Common.Range<IComparable>(0d,0d);
        #endregion


        #region DependencyProperty
        public  static readonly DependencyProperty ItemsSourceProperty=
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LineSeries),
            new UIPropertyMetadata(null,OnItemsSourceChanged));

        /// <summary>
        /// Name of the public property on each item that supplies the dependent value, which is
        /// placed by DependentAxis.
        /// </summary>
        public static readonly DependencyProperty DependentValuePathProperty =
            DependencyProperty.Register("DependentValuePath", typeof(String), typeof(LineSeries), new UIPropertyMetadata(null, OnDependentValuePathChanged));

        public static readonly DependencyProperty IndependentValuePathProperty =
            DependencyProperty.Register("IndependentValuePath", typeof(String), typeof(LineSeries), new UIPropertyMetadata(null, OnIndependentValuePathChanged));

        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Brush), typeof(LineSeries), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(Double), typeof(LineSeries), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DependentAxisProperty =
            DependencyProperty.Register("DependentAxis", typeof(AxisBase), typeof(LineSeries),
            new UIPropertyMetadata(null,OnDependentAxisChanged));

        public static readonly DependencyProperty IndependentAxisProperty =
            DependencyProperty.Register("IndependentAxis", typeof(AxisBase), typeof(LineSeries),
            new UIPropertyMetadata(null,OnIndependentAxisChanged));

        /// <summary>
        /// Holds the data item nearest the last mouse position, not its DataPoint. It is written by
        /// updateCurrentData.
        /// </summary>
        public static readonly DependencyProperty CurrentDataProperty=
            DependencyProperty.Register("CurrentData", typeof(object), typeof(LineSeries),
            new UIPropertyMetadata((PropertyChangedCallback)null));
        #endregion

        #region Constructors
        static LineSeries()
        {
            FocusVisualStyleProperty.OverrideMetadata(typeof(LineSeries), new FrameworkPropertyMetadata(null));
            SnapsToDevicePixelsProperty.OverrideMetadata(typeof(LineSeries), new FrameworkPropertyMetadata(true));
            // Hit testing is off, so the series never takes mouse input itself; the mouse position
            // reaches it only through SetMousePosition.
            IsHitTestVisibleProperty.OverrideMetadata(typeof(LineSeries), new FrameworkPropertyMetadata(false));
        }
        #endregion

        #region Protected  Methods
        /// <summary>
        /// Order matters here. Coordinates must be recomputed before drawing and before
        /// updateCurrentData, because both read PlotAreaCoordinate, which is set only on this path.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            calculateDataPointsPlotAreaCoordinate();
            drawDataLine(drawingContext);
            updateCurrentData();
        }
        #endregion

        protected void drawDataLine(DrawingContext drawingContext)
        {
            if (_dataPoints == null || _dataPoints.Count == 0)
            {
                return;
            }

            // Points are joined in list order, which is the source order, not an order sorted by
            // X.
            Pen pen=new Pen(LineColor,LineThickness);
            IEnumerable<Point> points = _dataPoints.Select(dp => dp.PlotAreaCoordinate);
            QuadeRia.Common.Utils.DrawingHelper.DrawCurve(drawingContext,points.ToList(), pen, true);        
        }

        protected void generateDataPoints()
        {
            _dataPoints.Clear();

            // All five inputs are required; if any is missing, the list stays empty and nothing is
            // drawn.
            if (ItemsSource == null || String.IsNullOrEmpty(DependentValuePath) || String.IsNullOrEmpty(IndependentValuePath) || DependentAxis == null || IndependentAxis == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                // Null items are skipped, so they leave no gap in the line.
                if (item == null)
                {
                    continue;
                }
                Type type = item.GetType();
                BindingPropertyInfo pi = getPropertyInfo(type);
                // Values that do not implement IComparable become null through the as casts below.
                object dependentValue = pi.DependentProperty.GetValue(item, null);
                object independentValue = pi.IndependentProperty.GetValue(item, null);

                DataPoint dp = new DataPoint
                {
                    DependentValue = dependentValue as IComparable,
                    IndependentValue = independentValue as IComparable,
                    Data = item
                };

                _dataPoints.Add(dp);                
            }

            // The range is recomputed only after the full list is built.
            updateDependentValueRange();

        }

        private void calculateDataPointsPlotAreaCoordinate()
        {
            if (_dataPoints == null)
            {
                return ;
            }

            foreach (DataPoint dp in _dataPoints)
            {
                calculateDataPointPlotAreaCoordinate(dp);
            }
        }

        /// <summary>
        /// Only the two crossed orientation pairs are handled; any other combination leaves x and y
        /// at 0, so the point lands at (0, 0).
        /// </summary>
        private void  calculateDataPointPlotAreaCoordinate(DataPoint dp)
        {
            if (IndependentAxis == null || DependentAxis == null)
            {
                return ;
            }
            double x = 0;
            double y = 0;
            if (DependentAxis.Orientation == AxisOrientation.Y && IndependentAxis.Orientation == AxisOrientation.X)
            {
                
                y = DependentAxis.GetPositionByValue(dp.DependentValue);
                x = IndependentAxis.GetPositionByValue(dp.IndependentValue);
            }
            else if (DependentAxis.Orientation == AxisOrientation.X && IndependentAxis.Orientation == AxisOrientation.Y)
            {
                // In the swapped layout, the dependent value runs along X and the independent
                // value along Y.
                x = DependentAxis.GetPositionByValue(dp.DependentValue);
                y = IndependentAxis.GetPositionByValue(dp.IndependentValue);
            }

            dp.PlotAreaCoordinate = new Point(x, y);

        }
        /// <summary>
        /// Returns the cached pair for a type, or looks up both paths as public properties of that
        /// type. It throws when either is missing, so every item type in the source must expose
        /// both paths.
        /// </summary>
        protected BindingPropertyInfo getPropertyInfo(Type type)
        {
            if (_typeMembersCache.ContainsKey(type))
            {
                return _typeMembersCache[type];
            }

            PropertyInfo dependentProperty = type.GetProperty(DependentValuePath);
            PropertyInfo independentProperty = type.GetProperty(IndependentValuePath);

            if (dependentProperty == null || independentProperty == null)
            {
                throw new Exception();
            }
            BindingPropertyInfo res = new BindingPropertyInfo
            {
                DependentProperty = dependentProperty,
                IndependentProperty = independentProperty
            };

            // Only successful lookups reach the cache.
            _typeMembersCache.Add(type, res);

            return res;
        }

        /// <summary>
        /// Finds the smallest and largest dependent values through IComparable comparisons and
        /// stores them as a range of doubles. The setter then raises the change event if the range
        /// differs.
        /// </summary>
        private void updateDependentValueRange()
        {
            if (_dataPoints.Count == 0)
            {
                ItemsSourceDependentValueRange = new Common.Range<IComparable>(0d, 0d);
                return ;
            }
            IComparable minDependentValue = _dataPoints.Min(p=>p.DependentValue);
            IComparable maxDependentValue = _dataPoints.Max(p => p.DependentValue);

            ItemsSourceDependentValueRange = new Common.Range<IComparable>(Convert.ToDouble(minDependentValue),Convert.ToDouble(maxDependentValue));
        }
        /// <summary>
        /// Uses the coordinates from the last render, so the result reflects the plot only after
        /// OnRender has run.
        /// </summary>
        protected  void updateCurrentData()
        {
            CurrentData = GetNearestDataOnPosition(_mousePosition);
        }
        #region ISeries  Members
        public Common.Range<System.IComparable> ItemsSourceDependentValueRange 
        {
            get
            {
                return _itemsSourceDependentValueRange;
            }
            set
            {
                // Leaving early on an equal value keeps the event from firing when a rebuild
                // yields the same range.
                if (value == _itemsSourceDependentValueRange)
                {
                    return;
                }
                var oldValue = _itemsSourceDependentValueRange;
                _itemsSourceDependentValueRange = value;
                var handler = ItemsSourceDependentValueRangeChanged;
                if (handler != null)
                {
                    handler(this,new RoutedPropertyChangedEventArgs<Common.Range<IComparable>>(oldValue,value));
                }
            }
        }
        #endregion
        #region Public Properties

        #region ItemsSource
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((LineSeries)o).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);
        }

        /// <summary>
        /// Switching collections moves the CollectionChanged subscription, so later edits to the
        /// old collection no longer rebuild this series.
        /// </summary>
        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Unsubscribe from CollectionChanged on the old collection
			INotifyCollectionChanged oldValueINotifyCollectionChanged = oldValue as INotifyCollectionChanged;
			if (oldValueINotifyCollectionChanged != null)
			{
				oldValueINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(itemsSourceCollectionChanged);
			}
			// Subscribe to CollectionChanged on the new collection
			INotifyCollectionChanged newValueINotifyCollectionChanged = newValue as INotifyCollectionChanged;
			if (newValueINotifyCollectionChanged != null)
			{
				newValueINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(itemsSourceCollectionChanged);
			}
			// Update the list of items based on the new value
            generateDataPoints();
			InvalidateVisual();
        }

        /// <summary>
        /// Any kind of change, even a single add, rebuilds every point from scratch.
        /// </summary>
        private void itemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This collection of items is based on the value from the ItemsSource property
            generateDataPoints();
			InvalidateVisual();
        }
        #endregion

        #region DependentValuePath
        public String DependentValuePath
        {
            get { return (String)GetValue(DependentValuePathProperty); }
            set { SetValue(DependentValuePathProperty, value); }
        }

        private static void OnDependentValuePathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((LineSeries)o).OnDependentValuePathChanged(e);
        }

        protected virtual void OnDependentValuePathChanged(DependencyPropertyChangedEventArgs e)
        {
            // The cache must be cleared before rebuilding, or items would still be read with
            // properties found for the old path.
            _typeMembersCache.Clear();
            generateDataPoints();
            InvalidateVisual();
        }
        #endregion

        #region IndependentValuePath
        public String IndependentValuePath
        {
            get { return (String)GetValue(IndependentValuePathProperty); }
            set { SetValue(IndependentValuePathProperty, value); }
        }

        private static void OnIndependentValuePathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((LineSeries)o).OnIndependentValuePathChanged(e);
        }

        protected virtual void OnIndependentValuePathChanged(DependencyPropertyChangedEventArgs e)
        {
            _typeMembersCache.Clear();
            generateDataPoints();
            InvalidateVisual();
        }
        #endregion

        #region LineColor
        public Brush LineColor
        {
            get { return (Brush)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        #endregion

        #region LineThickness
        public Double LineThickness
        {
            get { return (Double)GetValue(LineThicknessProperty); }
            set { SetValue(LineThicknessProperty, value); }
        }
        #endregion

        #region DependentAxis
        public AxisBase DependentAxis
        {
            get { return (AxisBase)GetValue(DependentAxisProperty); }
            set { SetValue(DependentAxisProperty, value); }
        }

        private static void OnDependentAxisChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((LineSeries)o).OnDependentAxisChanged(e);
        }

        /// <summary>
        /// A rebuild is needed because generateDataPoints yields nothing while either axis is null;
        /// the repaint then maps the points through the new axis.
        /// </summary>
        protected virtual void OnDependentAxisChanged(DependencyPropertyChangedEventArgs e)
        {
            generateDataPoints();
            this.InvalidateVisual();
        }
        #endregion

        #region IndependentAxis
        public AxisBase IndependentAxis
        {
            get { return (AxisBase)GetValue(IndependentAxisProperty); }
            set { SetValue(IndependentAxisProperty, value); }
        }


        private static void OnIndependentAxisChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((LineSeries)o).OnIndependentAxisChanged(e);
        }

        protected virtual void OnIndependentAxisChanged(DependencyPropertyChangedEventArgs e)
        {
            generateDataPoints();
            this.InvalidateVisual();
        }
        #endregion

        #region  CurrentData
        public object CurrentData
        {
            get
            {
                 return GetValue(CurrentDataProperty);
            }
            set
            {
                 SetValue(CurrentDataProperty,value);
            }
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Finds the point with the smallest X strictly to the right of point.X, after rounding
        /// both to two decimals. If there is none, it falls back to a point at that exact rounded
        /// X, then to the nearest point on the left. With a non-empty list one of the three always
        /// exists, because every rounded X is less than, equal to or greater than the rounded
        /// position. That guarantees the mutual call with GetNearestLeftDataPoint ends.
        /// </summary>
        public DataPoint GetNearestRightDataPoint(Point point)
        {
            if (_dataPoints == null || _dataPoints.Count == 0)
            {
                return null;
            }
            double x = Math.Round(point.X, 2);
            
            var nearestRightDataPoint = _dataPoints.Where(dp => Math.Round(dp.PlotAreaCoordinate.X, 2) > x).OrderBy(dp => dp.PlotAreaCoordinate.X).FirstOrDefault();
            if (nearestRightDataPoint != null)
            {
                return nearestRightDataPoint;
            }

            DataPoint supposedDataPoint = GetDataPointOnPosition(point);
            if (supposedDataPoint != null)
            {
                return supposedDataPoint;
            }

            return GetNearestLeftDataPoint(point);
        }
        /// <summary>
        /// Mirror of GetNearestRightDataPoint: it takes the largest rounded X strictly below the
        /// position, then an exact match, then the nearest point to the right.
        /// </summary>
        public DataPoint GetNearestLeftDataPoint(Point point)
        {
            if (_dataPoints == null || _dataPoints.Count == 0)
            {
                return null;
            }

            double x = Math.Round(point.X,2);
            var nearestLeftDataPoint = _dataPoints.Where(dp=> Math.Round(dp.PlotAreaCoordinate.X,2) < x).OrderBy(dp => dp.PlotAreaCoordinate.X).LastOrDefault();
            if (nearestLeftDataPoint != null)
            {
                return nearestLeftDataPoint;
            }

            DataPoint supposedDataPoint = GetDataPointOnPosition(point);
            if (supposedDataPoint != null)
            {
                return supposedDataPoint;
            }

            return GetNearestRightDataPoint(point);
           
        }

        /// <summary>
        /// Matches on X only, after rounding both sides to two decimals. A point at 50.004 and a
        /// position at 50.001 both round to 50.00 and so match. When several points match, the
        /// first in list order wins.
        /// </summary>
        public DataPoint GetDataPointOnPosition(Point point)
        {
            if (_dataPoints == null)
            {
                return null;
            }

            double x = Math.Round(point.X, 2);
            var supposedDataPoints = _dataPoints.Where(dp => Math.Round(dp.PlotAreaCoordinate.X, 2) == x);
            return supposedDataPoints.FirstOrDefault();

        }

        /// <summary>
        /// Returns the data item of an exact X match if there is one. Otherwise it compares
        /// distances to the nearest points on each side and returns the closer one's item, or null
        /// when the list is empty.
        /// </summary>
        public Object GetNearestDataOnPosition(Point point)
        {
            DataPoint supposedDataPoint = GetDataPointOnPosition(point);
            if (supposedDataPoint != null)
            {
                return supposedDataPoint.Data;
            }
            DataPoint leftDataPoint=null;
            DataPoint rightDataPoint=null;
            {
                double x = Math.Round(point.X, 2);
                leftDataPoint = _dataPoints.Where(dp => Math.Round(dp.PlotAreaCoordinate.X, 2) < x).OrderBy(dp => dp.PlotAreaCoordinate.X).LastOrDefault();
                
                rightDataPoint = _dataPoints.Where(dp => Math.Round(dp.PlotAreaCoordinate.X, 2) > x).OrderBy(dp => dp.PlotAreaCoordinate.X).FirstOrDefault();

            }
            if (leftDataPoint!=null && rightDataPoint != null)
            {
                // Example with neighbours at X 10 and 30. At 18 the left gap of 8 is not larger
                // than the right gap of 12, so the left item wins; at 22 the gaps are 12 and 8 and
                // the right item wins; at 20 the tie goes to the left.
                if (point.X - leftDataPoint.PlotAreaCoordinate.X > rightDataPoint.PlotAreaCoordinate.X - point.X)
                {
                    return rightDataPoint.Data;
                }
                return leftDataPoint.Data;
                
            }

            if (leftDataPoint == null && rightDataPoint != null)
            {
                return rightDataPoint.Data;
               
            }

            if (leftDataPoint != null && rightDataPoint == null)
            {
                return leftDataPoint.Data;
            }

            return null;

        }
        
        /// <summary>
        /// The series gets the mouse position only through this call, since it is not hit-testable.
        /// CurrentData updates at once from the last rendered coordinates, and the stored position
        /// lets each later render refresh it too.
        /// </summary>
        public void SetMousePosition(Point position)
        {
            _mousePosition = position;
            updateCurrentData();
        }

        /// <summary>
        /// Last position given to SetMousePosition; it stays (0, 0) until the first call.
        /// </summary>
        protected Point _mousePosition;
        #endregion
    }
}
