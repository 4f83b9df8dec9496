/*
 * Attaches to a chart host element and drives a Cross from mouse and keyboard input.
 * Double-clicking toggles the cross's Visible flag. While the cross is visible, mouse moves put
 * CrossPoint at the pointer, and the Left and Right keys snap it to the nearest data point of
 * TargetSeries. A position inside the cross's bounds is passed to every AxisBase descendant as a
 * sliding label and to every ISeries descendant as a mouse position. A position outside those
 * bounds hides the sliding labels. The host is made focusable and is focused on each click so that
 * key events reach it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Collections.Generic;
using QuadeRia.Common.Helpers;

namespace QuadeRia.Controls.Charting
{
    public class CrossBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(AssociatedObject_PreviewMouseLeftButtonDown);
            AssociatedObject.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(AssociatedObject_PreviewMouseMove);
            AssociatedObject.MouseEnter += new MouseEventHandler(AssociatedObject_MouseEnter);
            AssociatedObject.MouseLeave += new MouseEventHandler(AssociatedObject_MouseLeave);
            AssociatedObject.PreviewKeyDown += new KeyEventHandler(AssociatedObject_PreviewKeyDown);
            // The host must be focusable for PreviewKeyDown to fire. The focus visual style is
            // cleared so focusing it draws no rectangle.
            AssociatedObject.FocusVisualStyle = null;
            AssociatedObject.Focusable = true;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            // Detaching with new delegate instances works because delegates compare equal when
            // they have the same target and method.
            AssociatedObject.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(AssociatedObject_PreviewMouseLeftButtonDown);
            AssociatedObject.PreviewMouseMove -= new System.Windows.Input.MouseEventHandler(AssociatedObject_PreviewMouseMove);
            AssociatedObject.MouseEnter -= new MouseEventHandler(AssociatedObject_MouseEnter);
            AssociatedObject.MouseLeave -= new MouseEventHandler(AssociatedObject_MouseLeave);
            AssociatedObject.PreviewKeyDown -= new KeyEventHandler(AssociatedObject_PreviewKeyDown);
            AssociatedObject.ClearValue(FrameworkElement.FocusableProperty);
            base.OnDetaching();
        }

        /// <summary>
        /// Only Visibility is toggled here. The user's Visible flag, which double-clicking sets, is
        /// left unchanged on leave and enter.
        /// </summary>
        void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cross == null)
                return;

            Cross.Visibility = Visibility.Collapsed;
        }

        void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Cross == null)
                return;

            Cross.Visibility = Visibility.Visible;
        }

        void AssociatedObject_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point mousePoint = e.GetPosition(Cross);

            // CrossPoint follows the pointer only while the cross is visible.
            if (Cross != null && Cross.Visible)
                Cross.CrossPoint = mousePoint;

            // The bounds are strict, so a position exactly on an edge such as X = 0 counts as
            // outside. Labels and series positions update even when the cross itself is hidden.
            if (Cross != null &&
                mousePoint.Y < Cross.RenderSize.Height && mousePoint.Y > 0 &&
                mousePoint.X < Cross.RenderSize.Width && mousePoint.X > 0)
            {
                setSlidingLabelsAndCurrentData(e);
            }
            else
            {
                IEnumerable<AxisBase> axiss = ViewHelper.EnumWPFChildObject<AxisBase>(AssociatedObject, true, true);
                foreach (AxisBase axis in axiss)
                {
                    axis.HideSlidingLabel();
                }
            }
        }

        void AssociatedObject_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The host takes focus on every click, so the arrow keys handled in PreviewKeyDown
            // reach it.
            Keyboard.Focus(AssociatedObject);

            // Any click count above 1 toggles, so in a triple-click the third click toggles the
            // cross back.
            if (e.ClickCount > 1)
            {
                if (Cross == null)
                    return;

                Cross.Visible = !Cross.Visible;

                if (Cross.Visible)
                {
                    // When the cross is turned on, it jumps to the click position and pushes that
                    // position to the axes and series.
                    Cross.CrossPoint = e.GetPosition(Cross);
                    setSlidingLabelsAndCurrentData(e);
                }
            }
        }

        public static readonly DependencyProperty CrossProperty = DependencyProperty.Register("Cross", typeof(Cross), typeof(CrossBehavior), new UIPropertyMetadata(null));
        public Cross Cross
        {
            get
            {
                return (Cross)GetValue(CrossProperty);
            }
            set
            {
                SetValue(CrossProperty, value);
            }
        }

        public static readonly DependencyProperty TargetSeriesProperty = DependencyProperty.Register("TargetSeries", typeof(ISeries), typeof(CrossBehavior), new UIPropertyMetadata(null));
        public ISeries TargetSeries
        {
            get
            {
                return (ISeries)GetValue(TargetSeriesProperty);
            }
            set
            {
                SetValue(TargetSeriesProperty, value);
            }
        }

        void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (TargetSeries == null || Cross == null)
                return;

            // The cross point is translated into the series element's space because the
            // nearest-point lookups work in plot-area coordinates.
            Point pointToPlotArea = Cross.TranslatePoint(Cross.CrossPoint, TargetSeries as UIElement);
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                // Both arrow keys are marked handled even when no data point is found, so they do
                // nothing further.
                e.Handled = true;
                DataPoint dataPoint = null;
                if (e.Key == Key.Left)
                    dataPoint = TargetSeries.GetNearestLeftDataPoint(pointToPlotArea);
                else if (e.Key == Key.Right)
                    dataPoint = TargetSeries.GetNearestRightDataPoint(pointToPlotArea);

                if (dataPoint != null)
                {
                    Point pointCoordinate = dataPoint.PlotAreaCoordinate;
                    // The data point's plot-area coordinate is translated back into the cross's
                    // space so CrossPoint and the labels agree.
                    Point pointToCross = (TargetSeries as UIElement).TranslatePoint(pointCoordinate, Cross);
                    Cross.CrossPoint = pointToCross;
                    setSlidingLabelsAndCurrentData(pointToCross);
                }
            }
        }

        /// <summary>
        /// Mouse-driven overload: it gets the pointer position relative to each axis and each
        /// series from the event.
        /// </summary>
        void setSlidingLabelsAndCurrentData(MouseEventArgs e)
        {
            IEnumerable<AxisBase> axiss = ViewHelper.EnumWPFChildObject<AxisBase>(AssociatedObject, true, true);
            foreach (AxisBase axis in axiss)
            {
                Point pCross = e.GetPosition(axis);
                axis.SetSlidingLabel(pCross);
            }

            IEnumerable<ISeries> seriess = ViewHelper.EnumWPFChildObject<ISeries>(AssociatedObject, true, true);
            foreach (ISeries series in seriess)
            {
                Point pCross = e.GetPosition(series as UIElement);
                series.SetMousePosition(pCross);
            }
        }

        /// <summary>
        /// Keyboard-driven overload: with no mouse event available, it translates a point given in
        /// the cross's space into each axis and series.
        /// </summary>
        void setSlidingLabelsAndCurrentData(Point positionToCross)
        {
            if (Cross == null)
                return;

            IEnumerable<AxisBase> axiss = ViewHelper.EnumWPFChildObject<AxisBase>(AssociatedObject, true, true);
            foreach (AxisBase axis in axiss)
            {
                Point pCross = Cross.TranslatePoint(positionToCross, axis);
                axis.SetSlidingLabel(pCross);
            }

            IEnumerable<ISeries> seriess = ViewHelper.EnumWPFChildObject<ISeries>(AssociatedObject, true, true);
            foreach (ISeries series in seriess)
            {
                Point pCross = Cross.TranslatePoint(positionToCross, series as UIElement);
                series.SetMousePosition(pCross);
            }
        }
    }
}
