/*
 * A chart axis control that draws a one-unit line along one edge, picked by Location, and maps
 * between positions on the axis and data values through two abstract methods that subclasses
 * supply. Subclasses assign MajorTickMarks, which recomputes GridLineEndPoints from the tick
 * positions and raises GridLineEndPointsChanged for listeners. An optional SlidingLabel is hosted
 * as the control's only visual child. SetSlidingLabel turns a pointer position into a value,
 * measures the label, and sets margins that keep it inside the axis bounds. Location also decides
 * Orientation and TotalLength, which the rest of the code reads.
 */
namespace QuadeRia.Controls.Charting
{
    #region usings

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using QuadeRia.Common;
    using QuadeRia.Common.Utils;

    #endregion

    public abstract class AxisBase : Control
    {
        /// <summary>
        /// Backing field for HostingChart; outside code can only set it through the internal
        /// setter.
        /// </summary>
        protected Chart _hostingChart;

        #region constructors

        /// <summary>
        /// Registers the dependency properties with their defaults: Location starts at Bottom,
        /// AxisColor at a red brush shared by every instance, and TickMarkLabelFormat at "{0}".
        /// </summary>
        static AxisBase()
        {
            LocationProperty = DependencyProperty.Register("Location", typeof (AxisLocation), typeof (AxisBase),
                                                           new UIPropertyMetadata(AxisLocation.Bottom,
                                                                                  OnLocationPropertyChanged));
            AxisColorProperty = DependencyProperty.Register("AxisColor", typeof (Brush), typeof (AxisBase),
                                                            new UIPropertyMetadata(new SolidColorBrush(Colors.Red),
                                                                                   onAxisColorPropertyChanged));
            SlidingLabelProperty = DependencyProperty.Register("SlidingLabel", typeof (SlidingLabel), typeof (AxisBase),
                                                               new UIPropertyMetadata(null,
                                                                                      OnSlidingLabelPropertyChanged));

            // This property has no change callback, so changing it does not re-render or
            // re-measure anything in this class.
            TickMarkLabelFormatProperty = DependencyProperty.Register("TickMarkLabelFormat", typeof (string), typeof (AxisBase), new UIPropertyMetadata("{0}"));

            GridLineEndPointsProperty = DependencyProperty.Register("GridLineEndPoints", typeof (List<Double>),
                                                                    typeof (AxisBase),
                                                                    new UIPropertyMetadata(null,
                                                                                           OnGridLineEndPointsChanged));
            // The overrides drop the focus visual, snap the drawn line to device pixels, and take
            // the axis out of hit testing, so it does not receive pointer input itself.
            FocusVisualStyleProperty.OverrideMetadata(typeof (AxisBase), new FrameworkPropertyMetadata(null));
            SnapsToDevicePixelsProperty.OverrideMetadata(typeof (AxisBase), new FrameworkPropertyMetadata(true));
            IsHitTestVisibleProperty.OverrideMetadata(typeof (AxisBase), new FrameworkPropertyMetadata(false));
        }

        #endregion

        #region Properties

        #region Orientation

        /// <summary>
        /// Orientation is derived from Location: Left and Right give Y, and every other location
        /// gives X.
        /// </summary>
        public AxisOrientation Orientation
        {
            get
            {
                if (Location == AxisLocation.Left || Location == AxisLocation.Right)
                {
                    return AxisOrientation.Y;
                }
                else
                {
                    return AxisOrientation.X;
                }
            }
        }

        /// <summary>
        /// Length along the axis from the last layout pass: ActualWidth for an X axis and
        /// ActualHeight for a Y axis. It is zero before the control has been laid out.
        /// </summary>
        public Double TotalLength
        {
            get
            {
                if (Orientation == AxisOrientation.X)
                {
                    return ActualWidth;
                }
                else
                {
                    return ActualHeight;
                }
            }
        }
        #endregion

        #region Location

        public static readonly DependencyProperty LocationProperty;

        public AxisLocation Location
        {
            get { return (AxisLocation)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        /// <summary>
        /// Raised from the dependency property callback with the old and new locations. Orientation
        /// and TotalLength change with Location, so listeners should read them again.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<AxisLocation> LocationChanged;

        private static void OnLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AxisBase).OnLocationPropertyChanged(e);
        }

        private void OnLocationPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (LocationChanged != null)
            {
                LocationChanged(this, new RoutedPropertyChangedEventArgs<AxisLocation>((AxisLocation)e.OldValue, (AxisLocation)e.NewValue));
            }
        }
        
        #endregion

        #region MajorTickMarks

        /// <summary>
        /// Read by getGridLineEndPoints. Assigning it through the property refreshes
        /// GridLineEndPoints, but adding items to the same list in place does not.
        /// </summary>
        protected List<TickMark> _majorTickMarks;
       
        protected List<TickMark> MajorTickMarks
        {
            get { return _majorTickMarks; }
            set
            {
                _majorTickMarks = value;
                // A new list instance compares unequal to the stored one, so the dependency
                // property raises its callback and GridLineEndPointsChanged fires.
                GridLineEndPoints = getGridLineEndPoints();
            }
        }

        #endregion

        #region AxisColor

        public static readonly DependencyProperty AxisColorProperty;

        public Brush AxisColor
        {
            get { return (Brush)GetValue(AxisColorProperty); }
            set { SetValue(AxisColorProperty, value); }
        }

        public static void onAxisColorPropertyChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            (d as AxisBase).onAxisColorPropertyChanged(e);
        }

        /// <summary>
        /// OnRender builds the axis pen from AxisColor, so a new brush only shows after the visual
        /// is invalidated.
        /// </summary>
        public void onAxisColorPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        #endregion

        #region SlidingLabel

        public static readonly DependencyProperty SlidingLabelProperty;

        public SlidingLabel SlidingLabel
        {
            get { return (SlidingLabel)GetValue(SlidingLabelProperty); }
            set { SetValue(SlidingLabelProperty, value); }
        }

        private static void OnSlidingLabelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AxisBase).OnSlidingLabelPropertyChanged(e);
        }

        /// <summary>
        /// Detaches the old label from this control's visual tree and attaches the new one. The new
        /// label is hidden until SetSlidingLabel gives it a value and a position.
        /// </summary>
        private void OnSlidingLabelPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                RemoveVisualChild(e.OldValue as Visual);
            }

            if (e.NewValue != null)
            {
                AddVisualChild(e.NewValue as Visual);
                (e.NewValue as SlidingLabel).Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region TickMarkLabelFormat

        public static readonly DependencyProperty TickMarkLabelFormatProperty;

        public String TickMarkLabelFormat
        {
            get { return (String)GetValue(TickMarkLabelFormatProperty); }
            set { SetValue(TickMarkLabelFormatProperty, value); }
        }

        #endregion

        #region GridLineEndPoints

        public static readonly DependencyProperty GridLineEndPointsProperty;

        /// <summary>
        /// Holds the positions of the major tick marks, or null when no tick marks are set. Only
        /// this class and its subclasses can assign it.
        /// </summary>
        public List<double> GridLineEndPoints
        {
            get { return (List<double>)GetValue(GridLineEndPointsProperty); }
            protected set { SetValue(GridLineEndPointsProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<List<double>> GridLineEndPointsChanged;

        private static void OnGridLineEndPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AxisBase).OnGridLineEndPointsChanged(e);
        }

        private void OnGridLineEndPointsChanged(DependencyPropertyChangedEventArgs e)
        {
            if (GridLineEndPointsChanged != null)
            {
                GridLineEndPointsChanged(this, new RoutedPropertyChangedEventArgs<List<double>>(e.OldValue as List<double>, e.NewValue as List<double>));
            }
        }

      
        #endregion

        #region HostingChart
        
        /// <summary>
        /// The chart that hosts this axis. The setter is internal, so only code in the same
        /// assembly can assign it.
        /// </summary>
        public Chart HostingChart
        {
            get { return _hostingChart; }
            internal set { _hostingChart = value; }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Subclasses map a position along the axis to a value. A null result makes SetSlidingLabel
        /// hide the label.
        /// </summary>
        public abstract IComparable GetValueAtPosition(System.Double position);

        public abstract double GetPositionByValue(IComparable value);


        /// <summary>
        /// Only the component along this axis's orientation is used. Positions outside 0 to
        /// TotalLength, endpoints included as valid, hide the label.
        /// </summary>
        public virtual void SetSlidingLabel(Point position)
        {
            if (null == SlidingLabel)
                return;

            var axis = this;

            // When the label names a DependentAxis, that axis supplies the orientation, range
            // check and value lookup. Margins are still computed from this axis's own size and
            // orientation.
            if (SlidingLabel.DependentAxis != null)
            {
                axis = SlidingLabel.DependentAxis;
            }

            var positionOnAxis = axis.Orientation == AxisOrientation.X ? position.X : position.Y;

            if (positionOnAxis > axis.TotalLength || positionOnAxis < 0)
            {
                SlidingLabel.Visibility = Visibility.Hidden;
                return;
            }

            var value = axis.GetValueAtPosition(positionOnAxis);

            if (null != value)
            {

                SlidingLabel.DisplayValue = value;

                // The label's size can change with its new DisplayValue, so it is measured again
                // before the margins are computed.
                updateSlidingLabelSize();

                if (Orientation == AxisOrientation.Y)
                {

                    // The label is centred on the pointer and then clamped to the axis height.
                    // Example: ActualHeight 100, label height 20, Y 95 gives top 85 and bottom -5,
                    // so bottom becomes 0 and top becomes 80, and the label sits flush with the
                    // bottom edge.
                    var topMargin = position.Y - _slidingLabelHeight / 2;


                    if (topMargin < 0)
                    {
                        topMargin = 0;
                    }
                    var bottonMargin = ActualHeight - _slidingLabelHeight - topMargin;
                    if (bottonMargin < 0)
                    {
                        bottonMargin = 0;
                        topMargin = ActualHeight - _slidingLabelHeight;
                    }
                    // A Right axis draws its line at x = 0, so the one-unit left margin starts the
                    // label just past that line.
                    if (Location == AxisLocation.Right)
                        SlidingLabel.Margin = new Thickness(1, topMargin, 0, bottonMargin);
                    else
                        SlidingLabel.Margin = new Thickness(0, topMargin, 0, bottonMargin);
                }
                else
                {

                    // Example: ActualWidth 200, label width 40, X 10 gives left -10, which is
                    // clamped to 0, so right is 160.
                    var leftMargin = position.X - _slidingLabelWidth / 2;


                    if (leftMargin < 0)
                    {
                        leftMargin = 0;
                    }
                    var rightMargin = ActualWidth - _slidingLabelWidth - leftMargin;
                    if (rightMargin < 0)
                    {
                        rightMargin = 0;
                        leftMargin = ActualWidth - _slidingLabelWidth;
                    }

                    SlidingLabel.Margin = new Thickness(leftMargin, 0, rightMargin, 0);
                }

                SlidingLabel.Visibility = Visibility.Visible;
            }
            else
            {
                SlidingLabel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hides the label without changing its value or margins. It does nothing when no label is
        /// set.
        /// </summary>
        public void HideSlidingLabel()
        {
            if (null != SlidingLabel)
            {
                SlidingLabel.Visibility = Visibility.Hidden;
            }
        }


        /// <summary>
        /// The axis line is drawn before the base rendering. The sliding label draws itself as a
        /// visual child.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawAxisLine(drawingContext);

            base.OnRender(drawingContext);
        }


        /// <summary>
        /// The sliding label is the only child. VisualChildrenCount limits the valid index to 0,
        /// and only when a label is set.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return SlidingLabel;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (SlidingLabel == null)
                {
                    return 0;
                }
                return 1;
            }
        }
        #region protected methods

        /// <summary>
        /// Builds a new pen one unit thick from AxisColor on each render.
        /// </summary>
        protected void drawAxisLine(DrawingContext drawingContext)
        {
            Point end1, end2;

            getEndPointsForAxisLine(out end1, out end2);

            var axisPen = new Pen(AxisColor, 1);

            DrawingHelper.DrawLine(drawingContext, end1, end2, axisPen);
        }

        /// <summary>
        /// Top draws along the bottom edge, Bottom along the top edge, Left along the right edge
        /// and Right along the left edge. Any other value leaves both points at the origin, which
        /// gives a zero-length line.
        /// </summary>
        protected void getEndPointsForAxisLine(out Point p1, out Point p2)
        {
            p1 = new Point(0, 0);
            p2 = new Point(0, 0);

            switch (Location)
            {
                case AxisLocation.Top:
                    p1 = new Point(0, ActualHeight);
                    p2 = new Point(ActualWidth, ActualHeight);
                    break;
                case AxisLocation.Bottom:
                    p1 = new Point(0, 0);
                    p2 = new Point(ActualWidth, 0);
                    break;
                case AxisLocation.Left:
                    p1 = new Point(ActualWidth, 0);
                    p2 = new Point(ActualWidth, ActualHeight);
                    break;
                case AxisLocation.Right:
                    p1 = new Point(0, 0);
                    p2 = new Point(0, ActualHeight);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Cached label size, written by updateSlidingLabelSize and read by SetSlidingLabel when it
        /// computes margins.
        /// </summary>
        protected double _slidingLabelHeight;
        protected double _slidingLabelWidth;

        /// <summary>
        /// Chooses one of four cases by which of Height and Width are explicit, where NaN means
        /// unset. If both are set, they are used without measuring. If neither is set, an X label
        /// takes the axis height and its measured width, and a Y label takes the axis width and its
        /// measured height. If only one is set, the label is measured and its desired size is used.
        /// </summary>
        protected void updateSlidingLabelSize()
        {
            if (null == SlidingLabel)
            {
                _slidingLabelWidth = 0;
                _slidingLabelHeight = 0;
                return;
            }

            if (!double.IsNaN(SlidingLabel.Height) && ! double.IsNaN(SlidingLabel.Width))
            {
                _slidingLabelHeight = SlidingLabel.Height;
                _slidingLabelWidth = SlidingLabel.Width;

                return;
            }

            if (double.IsNaN(SlidingLabel.Height) && double.IsNaN(SlidingLabel.Width))
            {
                // Alignment is forced to Center only while measuring and then restored, so the
                // label's own layout settings are left unchanged.
                var horizontalAlignment = SlidingLabel.HorizontalAlignment;
                var verticalAlignment = SlidingLabel.VerticalAlignment;

                if (Orientation == AxisOrientation.X)
                {
                    SlidingLabel.HorizontalAlignment = HorizontalAlignment.Center;
                    SlidingLabel.Measure(new Size(double.PositiveInfinity, ActualHeight));
                    _slidingLabelHeight = ActualHeight;
                    _slidingLabelWidth = SlidingLabel.DesiredSize.Width;
                    SlidingLabel.HorizontalAlignment = horizontalAlignment;
                }
                else
                {
                    SlidingLabel.VerticalAlignment = VerticalAlignment.Center;
                    SlidingLabel.Measure(new Size(ActualWidth, double.PositiveInfinity));
                    _slidingLabelHeight = SlidingLabel.DesiredSize.Height;
                    _slidingLabelWidth = ActualWidth;
                    SlidingLabel.VerticalAlignment = verticalAlignment;
                }
                return;
            }

            if (!double.IsNaN(SlidingLabel.Height) && double.IsNaN(SlidingLabel.Width))
            {
                var horizontalAlignment = SlidingLabel.HorizontalAlignment;
                var verticalAlignment = SlidingLabel.VerticalAlignment;

                if (Orientation == AxisOrientation.X)
                {
                    SlidingLabel.HorizontalAlignment = HorizontalAlignment.Center;
                    SlidingLabel.Measure(new Size(double.PositiveInfinity, SlidingLabel.Height));
                    _slidingLabelHeight = SlidingLabel.DesiredSize.Height;
                    _slidingLabelWidth = SlidingLabel.DesiredSize.Width;
                    SlidingLabel.HorizontalAlignment = horizontalAlignment;
                }
                else
                {
                    SlidingLabel.VerticalAlignment = VerticalAlignment.Center;
                    SlidingLabel.Measure(new Size(double.PositiveInfinity, SlidingLabel.Height));
                    _slidingLabelHeight = SlidingLabel.DesiredSize.Height;
                    _slidingLabelWidth = SlidingLabel.DesiredSize.Width;
                    SlidingLabel.VerticalAlignment = verticalAlignment;
                }
                return;
            }

            if (double.IsNaN(SlidingLabel.Height) && !double.IsNaN(SlidingLabel.Width))
            {
                var horizontalAlignment = SlidingLabel.HorizontalAlignment;
                var verticalAlignment = SlidingLabel.VerticalAlignment;
                if (Orientation == AxisOrientation.X)
                {
                    SlidingLabel.HorizontalAlignment = HorizontalAlignment.Center;
                    SlidingLabel.Measure(new Size(SlidingLabel.Width, double.PositiveInfinity));
                    _slidingLabelHeight = SlidingLabel.DesiredSize.Height;
                    _slidingLabelWidth = SlidingLabel.DesiredSize.Width;
                    SlidingLabel.HorizontalAlignment = horizontalAlignment;
                }
                else
                {
                    SlidingLabel.VerticalAlignment = VerticalAlignment.Center;
                    SlidingLabel.Measure(new Size(SlidingLabel.Width, double.PositiveInfinity));
                    _slidingLabelHeight = SlidingLabel.DesiredSize.Height;
                    _slidingLabelWidth = SlidingLabel.DesiredSize.Width;
                    SlidingLabel.VerticalAlignment = verticalAlignment;
                }
                return;
            }
        }

        /// <summary>
        /// Projects each major tick mark onto its Position. No tick marks gives null, and an empty
        /// list gives an empty list. Subclasses may override it.
        /// </summary>
        protected virtual List<double> getGridLineEndPoints()
        {
            if (MajorTickMarks != null)
            {
                return MajorTickMarks.Select(tm => tm.Position).ToList();
            }
            else
            {
                return null;
            }
        }
        #endregion

        #endregion
    }
}
