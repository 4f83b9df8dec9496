/*
 * Draws evenly styled lines straight across the element at the offsets that its DependentAxis
 * reports in GridLineEndPoints. The lines are vertical when that axis has Orientation X and
 * horizontal otherwise. When DependentAxis changes, the GridLineEndPointsChanged subscription
 * moves from the old axis to the new one, so recomputed offsets trigger a redraw. Every style
 * property also calls InvalidateVisual, and OnRender then rebuilds all lines from the current
 * values. The element snaps to device pixels and ignores hit testing, so it can sit over a chart
 * without taking mouse input.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace QuadeRia.Controls.Charting
{
    public class ChartGridLines : FrameworkElement
    {
        #region Static Methods & Constructor

        /// <summary>
        /// DependentAxis supplies both the line offsets and the orientation; the other three
        /// properties only shape the pen used for every line.
        /// </summary>
        public static readonly DependencyProperty DependentAxisProperty;
        public static readonly DependencyProperty GridLineColorProperty;
        public static readonly DependencyProperty GridLineDashStyleProperty;
        public static readonly DependencyProperty ThicknessProperty;

        static ChartGridLines()
        {
            // The change callback is what keeps the event subscription in step with whichever axis
            // is currently assigned.
            DependentAxisProperty = DependencyProperty.Register(
                "DependentAxis",
                typeof(AxisBase),
                typeof(ChartGridLines),
                new UIPropertyMetadata(null, OnDependentAxisChanged));

            GridLineColorProperty = DependencyProperty.Register(
                "GridLineColor",
                typeof(Brush),
                typeof(ChartGridLines),
                new UIPropertyMetadata(new SolidColorBrush(Colors.Red), OnGridLineColorChanged));

            // Dash lengths are multiples of the pen thickness, so the single entry 2 repeats as
            // dash and gap of 2 thicknesses each, 1.6 units at the default 0.8 thickness.
            GridLineDashStyleProperty = DependencyProperty.Register(
                "GridLineDashStyle",
                typeof(DashStyle),
                typeof(ChartGridLines),
                new UIPropertyMetadata(
                    new DashStyle(new List<double> { 2 }, 0),
                    OnGridLineDashStyleChanged));

            ThicknessProperty = DependencyProperty.Register(
                "Thickness",
                typeof(double),
                typeof(ChartGridLines),
                new UIPropertyMetadata(0.8, OnThicknessChanged));

            // Pixel snapping keeps sub-pixel thin lines crisp, and turning off hit testing lets
            // pointer input fall through to whatever lies beneath.
            FrameworkElement.SnapsToDevicePixelsProperty.OverrideMetadata(typeof(ChartGridLines), new FrameworkPropertyMetadata(true));
            FrameworkElement.IsHitTestVisibleProperty.OverrideMetadata(typeof(ChartGridLines), new FrameworkPropertyMetadata(false));
        }
        #endregion

        #region Overrides of UIElement

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawGridLines(drawingContext);
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Reads the axis offsets afresh on every render, so nothing here caches them. A missing
        /// axis or a null list draws nothing, and so does an empty list, because the loop never
        /// runs.
        /// </summary>
        protected void drawGridLines(DrawingContext drawingContext)
        {
            if (DependentAxis == null)
            {
                return;
            }

            List<double> lineEnds = DependentAxis.GridLineEndPoints;

            if (lineEnds == null)
            {
                return;
            }

            for (int i = 0; i < lineEnds.Count; i++)
            {
                // A new pen is built per line from the current property values, so a change to
                // colour, thickness or dash style shows on the next render.
                Pen pen = new Pen(this.GridLineColor, this.Thickness);
                pen.DashStyle = this.GridLineDashStyle;

                Point start;
                Point end;

                // Example: an X axis with offsets [10, 50] gives vertical lines at x=10 and x=50
                // spanning ActualHeight. Any other orientation draws horizontal lines at y=10 and
                // y=50 spanning ActualWidth.
                if (DependentAxis.Orientation == AxisOrientation.X)
                {
                    start = new Point(lineEnds[i], 0);
                    end = new Point(lineEnds[i], this.ActualHeight);
                }
                else
                {
                    start = new Point(0, lineEnds[i]);
                    end = new Point(this.ActualWidth, lineEnds[i]);
                }

                QuadeRia.Common.Utils.DrawingHelper.DrawLine(drawingContext, start, end, pen);//调用公用的画线方法
            }
        }

        #endregion

        #region Dependency Properties

        public AxisBase DependentAxis
        {
            get
            {
                return (AxisBase)GetValue(DependentAxisProperty);
            }
            set
            {
                SetValue(DependentAxisProperty, value);
            }
        }

        private static void OnDependentAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChartGridLines).OnDependentAxisChanged(e);
        }

        /// <summary>
        /// Unhooking the old axis before hooking the new one means only the current axis can
        /// trigger redraws, and the old axis no longer holds a handler pointing at this element.
        /// </summary>
        protected virtual void OnDependentAxisChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateVisual();

            AxisBase axis = e.NewValue as AxisBase;
            AxisBase old = e.OldValue as AxisBase;

            if (old != null)
            {
                old.GridLineEndPointsChanged -= new RoutedPropertyChangedEventHandler<List<double>>(axis_GridLineEndPointsChanged);
            }

            if (axis != null)
            {
                axis.GridLineEndPointsChanged += new RoutedPropertyChangedEventHandler<List<double>>(axis_GridLineEndPointsChanged);
            }
        }

        /// <summary>
        /// Raised by the axis when it recomputes its grid positions; a redraw is enough because
        /// drawGridLines reads the list directly.
        /// </summary>
        void axis_GridLineEndPointsChanged(object sender, RoutedPropertyChangedEventArgs<List<double>> e)
        {
            this.InvalidateVisual();
        }


        public Brush GridLineColor
        {
            get { return (Brush)GetValue(GridLineColorProperty); }
            set { SetValue(GridLineColorProperty, value); }
        }
        private static void OnGridLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChartGridLines).OnGridLineColorChanged(e);
        }

        protected virtual void OnGridLineColorChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// The converter lets GridLineDashStyle be set from a string in XAML.
        /// </summary>
        [TypeConverter(typeof(DashStyleConverter))]
        public DashStyle GridLineDashStyle
        {
            get { return (DashStyle)GetValue(GridLineDashStyleProperty); }
            set { SetValue(GridLineDashStyleProperty, value); }
        }
        private static void OnGridLineDashStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChartGridLines).OnGridLineDashStyleChanged(e);
        }

        protected virtual void OnGridLineDashStyleChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateVisual();
        }


        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }
        private static void OnThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChartGridLines).OnThicknessChanged(e);
        }

        /// <summary>
        /// Thickness applies to every line alike, since each pen is created with it.
        /// </summary>
        protected virtual void OnThicknessChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateVisual();
        }

        #endregion
    }
}
