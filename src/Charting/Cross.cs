/*
 * Draws a one-pixel crosshair made of a horizontal and a vertical line through CrossPoint,
 * spanning only the area inside MarginForAxis. The pen is built from LineColor in the constructor
 * and rebuilt whenever LineColor changes. Rendering happens only when Visible is true and the
 * point lies inside the margins. A change of CrossPoint causes a redraw only when the integer part
 * of a coordinate changes. The element ignores hit testing, so the mouse reaches whatever lies
 * beneath it.
 */
using System.Windows;
using System.Windows.Media;
using System;

using QuadeRia.Common.Utils;

namespace QuadeRia.Controls.Charting
{
    public class Cross : FrameworkElement
    {
        static Cross()
        {
            // The default brush is white. Its change callback rebuilds the pen.
            LineColorProperty = DependencyProperty.Register("LineColor", typeof(Brush), typeof(Cross),
                new UIPropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(onLineColorPropertyChanged)));
            CrossPointProperty = DependencyProperty.Register("CrossPoint", typeof(Point), typeof(Cross),
                new UIPropertyMetadata(new Point(0, 0),new PropertyChangedCallback(onCrossPointPropertyChanged)));
            // AffectsRender makes a margin change redraw the element without needing a callback.
            MarginForAxisProperty = DependencyProperty.Register("MarginForAxis", typeof(Thickness), typeof(Cross), new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsRender));
            VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(Cross),
                new UIPropertyMetadata(false, new PropertyChangedCallback(onVisiblePropertyChanged)));

            SnapsToDevicePixelsProperty.OverrideMetadata(typeof(Cross), new FrameworkPropertyMetadata(true));
            IsHitTestVisibleProperty.OverrideMetadata(typeof(Cross), new FrameworkPropertyMetadata(false));
        }

        public Cross()
            : base()
        {
            // The pen must exist before the first render. The change callback does not fire for
            // the default value, so the constructor builds the pen from the default white brush.
            updatePen();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (getIsLineVisible())
            {
                drawCross(drawingContext);
            }
        }

        protected Pen _pen;
        protected void updatePen()
        {
            _pen = new Pen(LineColor, 1);
        }

        protected void drawCross(DrawingContext drawingContext)
        {
            Point start;
            Point end;

            // The horizontal line runs from the left margin to the right margin. Its Y is rounded,
            // so a CrossPoint.Y of 40.6 draws at 41.
            start = new Point(MarginForAxis.Left, Math.Round(CrossPoint.Y));
            end = new Point(RenderSize.Width - MarginForAxis.Right, Math.Round(CrossPoint.Y));
            DrawingHelper.DrawLine(drawingContext, start, end, _pen);

            // The vertical line runs from the top margin to the bottom margin and uses
            // CrossPoint.X as it is.
            start = new Point(CrossPoint.X, MarginForAxis.Top);
            end = new Point(CrossPoint.X, RenderSize.Height - MarginForAxis.Bottom);
            DrawingHelper.DrawLine(drawingContext, start, end, _pen);
        }

        /// <summary>
        /// The bounds are inclusive on every side. For example, with a width of 200 and a right
        /// margin of 30, an X of 170 is drawn but 170.5 is not.
        /// </summary>
        protected bool getIsLineVisible()
        {
            if (Visible
                && CrossPoint.X >= MarginForAxis.Left
                && CrossPoint.X <= RenderSize.Width - MarginForAxis.Right
                && CrossPoint.Y >= MarginForAxis.Top
                && CrossPoint.Y <= RenderSize.Height - MarginForAxis.Bottom)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static readonly DependencyProperty LineColorProperty;
        public Brush LineColor
        {
            get
            {
                return (Brush)GetValue(LineColorProperty);
            }
            set
            {
                SetValue(LineColorProperty, value);
            }
        }
        /// <summary>
        /// Forwards to the instance handler on the Cross whose LineColor changed.
        /// </summary>
        public static void onLineColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Cross).onLineColorPropertyChanged(e);
        }
        public void onLineColorPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            updatePen();
            InvalidateVisual();
        }

        public static readonly DependencyProperty CrossPointProperty;
        public Point CrossPoint
        {
            get
            {
                return (Point)GetValue(CrossPointProperty);
            }
            set
            {
                SetValue(CrossPointProperty, value);
            }
        }
        public static void onCrossPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Cross).onCrossPointPropertyChanged(e);
        }
        /// <summary>
        /// Coordinates are compared after truncation toward zero. A move from 10.2 to 10.9 keeps 10
        /// and does not redraw, while a move from 10.9 to 11.0 does. Sub-pixel moves therefore do
        /// not repaint.
        /// </summary>
        public void onCrossPointPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            Point oldPoint = (Point)e.OldValue;
            Point newPoint = (Point)e.NewValue;
            if ((int)oldPoint.X != (int)newPoint.X 
                || (int)oldPoint.Y != (int)newPoint.Y)
            {
                InvalidateVisual();
            }
        }

        public static readonly DependencyProperty MarginForAxisProperty;
        public Thickness MarginForAxis
        {
            get
            {
                return (Thickness)GetValue(MarginForAxisProperty);
            }
            set
            {
                SetValue(MarginForAxisProperty, value);
            }
        }

        public static readonly DependencyProperty VisibleProperty;
        public bool Visible
        {
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }
        public static void onVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Cross).onVisiblePropertyChanged(e);
        }
        public void onVisiblePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }
    }
}
