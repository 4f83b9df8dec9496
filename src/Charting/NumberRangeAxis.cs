/*
 * Base for axes over a numeric Range. On each render it spaces major ticks at least
 * MinMajorTickMarkInterval pixels apart, takes each tick's value from the subclass's
 * GetValueAtPosition, and draws lines and labels on the side given by Location. Tick positions run
 * from 0, which always carries Range.Maximum, to TotalLength. GetPositionByValue uses the same
 * direction, so larger values get smaller positions. Assigning Range triggers a redraw, and the
 * interior tick positions are reported as grid line end points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuadeRia.Common;
using QuadeRia.Common.Utils;

namespace QuadeRia.Controls.Charting
{
    public abstract class NumberRangeAxis<TNumber> : AxisBase
        where TNumber : IComparable
    {
        #region dependency properties

        /// <summary>
        /// The owner is the closed generic type, so each TNumber in use registers its own set of
        /// these properties.
        /// </summary>
        public static readonly DependencyProperty TickMarkColorProperty =
            DependencyProperty.Register("TickMarkColor", typeof (Brush), typeof (NumberRangeAxis<TNumber>),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));

        public static readonly DependencyProperty TickMarkLabelColorProperty =
            DependencyProperty.Register("TickMarkLabelColor", typeof (Brush), typeof (NumberRangeAxis<TNumber>),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));


        public static readonly DependencyProperty MinMajorTickMarkIntervalProperty =
            DependencyProperty.Register("MinMajorTickMarkInterval", typeof (double), typeof (NumberRangeAxis<TNumber>),
                                        new UIPropertyMetadata(30.0));

        /// <summary>
        /// The default is 0, so only labels are drawn unless a length is set.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkLengthProperty =
            DependencyProperty.Register("MajorTickMarkLength", typeof (double), typeof (NumberRangeAxis<TNumber>),
                                        new UIPropertyMetadata((double) 0));

        public static readonly DependencyProperty MajorTickMarkLabelMarginToAxisProperty =
            DependencyProperty.Register("MajorTickMarkLabelMarginToAxis", typeof (double), typeof (NumberRangeAxis<TNumber>),
                                        new UIPropertyMetadata((double) 3)); //默认3长度


        /// <summary>
        /// These two flags decide whether the tick at position 0, which holds Range.Maximum, and
        /// the tick at TotalLength are drawn; both ticks are still computed and still excluded from
        /// grid lines.
        /// </summary>
        public static readonly DependencyProperty DrawMinValuesTickMarkProperty =
            DependencyProperty.Register("DrawMinValuesTickMark", typeof (bool), typeof (NumberRangeAxis<TNumber>),
                                        new UIPropertyMetadata(true));

        public static readonly DependencyProperty DrawMaxValuesTickMarkProperty =
            DependencyProperty.Register("DrawMaxValuesTickMark", typeof (bool), typeof (NumberRangeAxis<TNumber>),
                                        new UIPropertyMetadata(true));

        #endregion

        protected NumberRangeAxis()
        {

        }

        private Range<TNumber> _range;

        /// <summary>
        /// 实际值范围
        /// </summary>
        public Range<TNumber> Range
        {
            get { return _range; }
            set
            {
                _range = value;
                // Only assigning Range triggers the repaint that recomputes the ticks.
                InvalidateVisual();
            }
        }

        public Brush TickMarkColor
        {
            get { return (Brush) GetValue(TickMarkColorProperty); }
            set { SetValue(TickMarkColorProperty, value); }
        }

        public Brush TickMarkLabelColor
        {
            get { return (Brush) GetValue(TickMarkLabelColorProperty); }
            set { SetValue(TickMarkLabelColorProperty, value); }
        }

        /// <summary>
        /// 主刻度值间最小间隔，单位为像素
        /// </summary>
        public double MinMajorTickMarkInterval
        {
            get { return (double) GetValue(MinMajorTickMarkIntervalProperty); }
            set { SetValue(MinMajorTickMarkIntervalProperty, value); }
        }

        /// <summary>
        /// 主刻度线长度，单位为像素
        /// </summary>
        public double MajorTickMarkLength
        {
            get { return (double) GetValue(MajorTickMarkLengthProperty); }
            set { SetValue(MajorTickMarkLengthProperty, value); }
        }

        /// <summary>
        /// 主刻度Label距离主坐标轴的距离
        /// </summary>
        public double MajorTickMarkLabelMarginToAxis
        {
            get { return (double) GetValue(MajorTickMarkLabelMarginToAxisProperty); }
            set { SetValue(MajorTickMarkLabelMarginToAxisProperty, value); }
        }

        public bool DrawMinValuesTickMark
        {
            get { return (bool) GetValue(DrawMinValuesTickMarkProperty); }
            set { SetValue(DrawMinValuesTickMarkProperty, value); }
        }

        public bool DrawMaxValuesTickMark
        {
            get { return (bool) GetValue(DrawMaxValuesTickMarkProperty); }
            set { SetValue(DrawMaxValuesTickMarkProperty, value); }
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            calculateTickMarks();

            drawTickMarks(drawingContext);
        }

        protected virtual void calculateTickMarks()
        {
            // Truncation keeps the spacing at least MinMajorTickMarkInterval; e.g. TotalLength 400
            // and interval 30 give 13 steps of about 30.77 pixels.
            var majorTickmarkCount = (int) (TotalLength/MinMajorTickMarkInterval);

            // An axis shorter than one interval, or an empty Range, stores no ticks, so nothing is
            // drawn and no grid lines are reported.
            if (majorTickmarkCount == 0 || Range.HasData == false)
            {
                MajorTickMarks = null;
                return;
            }

            List<TickMark> majorTickmarks = new List<TickMark>();

            var unitLengh = TotalLength/majorTickmarkCount;

            //为了画正确的递归刻度，先画一个max
            var firstPosition = 0;
            // The tick at position 0 takes Range.Maximum directly rather than through
            // GetValueAtPosition, so the end value is exact.
            var firstTickmarkValue = Range.Maximum;
            var firstTickmark = new TickMark(firstPosition, firstTickmarkValue);
            majorTickmarks.Add(firstTickmark);


            // Adds one tick per step, and the last step ends at TotalLength, so the example above
            // yields 14 ticks in all.
            for (int i = 0; i < majorTickmarkCount; i++)
            {
                var position = (i + 1)*unitLengh;
                // The subclass decides each value; for example, DoubleAxis in a non-X orientation
                // gives values that fall as the position grows.
                var tickmarkValue = GetValueAtPosition(position);
                var tickmark = new TickMark(position, tickmarkValue);
                majorTickmarks.Add(tickmark);
            }

            MajorTickMarks = majorTickmarks;
        }

        protected virtual void drawTickMarks(DrawingContext drawingContext)
        {
            if (MajorTickMarks == null || MajorTickMarks.Count == 0)
                return;

            // A one-pixel pen in TickMarkColor serves every tick line.
            var tickMarkPen = new Pen(TickMarkColor, 1);
            //画点之前先排序
            IEnumerable<TickMark> tms = MajorTickMarks.OrderBy(tickmark => tickmark.Position);

            //控制坐标轴头尾两个刻度线是否绘制
            if (!DrawMaxValuesTickMark)
                tms = tms.Skip(1);

            // After the sort the last tick is the one at TotalLength. The Count check uses the
            // unfiltered list, so with 14 ticks and both flags off, 12 are drawn.
            if (!DrawMinValuesTickMark && MajorTickMarks.Count > 1)
                tms = tms.Take(tms.Count() - 1);

            foreach (var tickmark in tms)
            {
                drawTickMark(drawingContext, tickMarkPen, TickMarkLabelColor, tickmark);
            }
        }


        protected void drawTickMark(DrawingContext drawingContext, Pen tickMarkPen, Brush tickMarkLabelColor,
                                    TickMark tm)
        {
            // A Location matching none of the four cases draws nothing.
            switch (Location)
            {
                case AxisLocation.Left:
                    drawTickMarkLeftSide(drawingContext, tickMarkPen, tickMarkLabelColor, tm);
                    break;
                case AxisLocation.Right:
                    drawTickMarkRightSide(drawingContext, tickMarkPen, tickMarkLabelColor, tm);
                    break;
                case AxisLocation.Top:
                    drawTickMarkTopSide(drawingContext, tickMarkPen, tickMarkLabelColor, tm);
                    break;
                case AxisLocation.Bottom:
                    drawTickMarkBottomSide(drawingContext, tickMarkPen, tickMarkLabelColor, tm);
                    break;
            }
        }


        protected void drawTickMarkLeftSide(DrawingContext drawingContext, Pen tickMarkPen, Brush tickMarkLabelColor,
                                            TickMark tm)
        {
            // Left axis: the line ends at the right edge, and the label is right-aligned the
            // margin to the left of that edge and centered vertically on the tick.
            if (MajorTickMarkLength > 0)
            {
                var startPoint = new Point(ActualWidth - MajorTickMarkLength, tm.Position);
                var endPoint = new Point(ActualWidth, tm.Position);

                DrawingHelper.DrawLine(drawingContext, startPoint, endPoint, tickMarkPen);
            }

            var tmValueLabel = new TextBlock();
            tmValueLabel.Text = string.Format(TickMarkLabelFormat, tm.Value);
            tmValueLabel.Foreground = tickMarkLabelColor;

            // Unbounded measuring yields the text's natural size for the alignment arithmetic
            // below.
            tmValueLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var tmValueLabelHalfHeight = tmValueLabel.DesiredSize.Height/2;
            var tmValueLabelWidth = tmValueLabel.DesiredSize.Width;
            var labelPoint = new Point(ActualWidth - tmValueLabelWidth - MajorTickMarkLabelMarginToAxis,
                                       tm.Position - tmValueLabelHalfHeight);

            DrawingHelper.DrawText(drawingContext, tmValueLabel, labelPoint);
        }

        protected void drawTickMarkRightSide(DrawingContext drawingContext, Pen tickMarkPen, Brush tickMarkLabelColor,
                                             TickMark tm)
        {
            if (MajorTickMarkLength > 0)
            {
                // Right axis: both the line and the label start from the left edge.
                var startPoint = new Point(0, tm.Position);
                var endPoint = new Point(MajorTickMarkLength, tm.Position);
                DrawingHelper.DrawLine(drawingContext, startPoint, endPoint, tickMarkPen);
            }

            var tmValueLabel = new TextBlock();
            tmValueLabel.Text = string.Format(TickMarkLabelFormat, tm.Value);
            tmValueLabel.Foreground = tickMarkLabelColor;

            //试算
            tmValueLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var tmValueLabelHalfHeight = tmValueLabel.DesiredSize.Height/2;

            //right
            var labelPoint = new Point(MajorTickMarkLabelMarginToAxis, tm.Position - tmValueLabelHalfHeight);
            DrawingHelper.DrawText(drawingContext, tmValueLabel, labelPoint);
        }

        protected void drawTickMarkTopSide(DrawingContext drawingContext, Pen tickMarkPen, Brush tickMarkLabelColor,
                                           TickMark tm)
        {
            if (MajorTickMarkLength > 0)
            {
                // Top axis: the line rises from the bottom edge; the label sits its height plus
                // the margin above that edge and is centered on the tick.
                var startPoint = new Point(tm.Position, ActualHeight);
                var endPoint = new Point(tm.Position, ActualHeight - MajorTickMarkLength);
                DrawingHelper.DrawLine(drawingContext, startPoint, endPoint, tickMarkPen);
            }

            var tmValueLabel = new TextBlock();
            tmValueLabel.Text = string.Format(TickMarkLabelFormat, tm.Value);
            tmValueLabel.Foreground = tickMarkLabelColor;

            tmValueLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var tmValueLabelHeight = tmValueLabel.DesiredSize.Height;
            var tmValueLabelHalfWidth = tmValueLabel.DesiredSize.Width/2;

            var labelPoint = new Point(tm.Position - tmValueLabelHalfWidth,
                                       ActualHeight - tmValueLabelHeight - MajorTickMarkLabelMarginToAxis);

            DrawingHelper.DrawText(drawingContext, tmValueLabel, labelPoint);
        }

        protected void drawTickMarkBottomSide(DrawingContext drawingContext, Pen tickMarkPen, Brush tickMarkLabelColor,
                                              TickMark tm)
        {
            if (MajorTickMarkLength > 0)
            {
                // Bottom axis: the line hangs from the top edge; the label's top sits at the
                // margin and it is centered on the tick.
                var startPoint = new Point(tm.Position, 0);
                var endPoint = new Point(tm.Position, MajorTickMarkLength);
                DrawingHelper.DrawLine(drawingContext, startPoint, endPoint, tickMarkPen);
            }

            var tmValueLabel = new TextBlock();
            tmValueLabel.Text = string.Format(TickMarkLabelFormat, tm.Value);
            tmValueLabel.Foreground = tickMarkLabelColor;

            tmValueLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var tmValueLabelHalfWidth = tmValueLabel.DesiredSize.Width/2;
            var labelPoint = new Point(tm.Position - tmValueLabelHalfWidth,
                                       MajorTickMarkLabelMarginToAxis);

            DrawingHelper.DrawText(drawingContext, tmValueLabel, labelPoint);
        }

        /// <summary>
        /// Skips the ticks at 0 and TotalLength and returns the positions of the rest; fewer than
        /// three ticks give null.
        /// </summary>
        protected override List<double> getGridLineEndPoints()
        {
            if (MajorTickMarks == null)
                return null;

            if (MajorTickMarks.Count <= 2)
                return null;

            return
                MajorTickMarks.Skip(1).Take(MajorTickMarks.Count - 2).Select(t => t.Position).ToList();


        }


        /// <summary>
        /// Subclasses must supply the value at a position; calculateTickMarks calls it for every
        /// tick after the first.
        /// </summary>
        public abstract override IComparable GetValueAtPosition(double position);
      

        public override double GetPositionByValue(IComparable value)
        {
            if (Range.HasData)
            {
                // Pixels per unit of value; e.g. Range 10..20 and TotalLength 200 give 20.
                var unitSacle = TotalLength/(Convert.ToDouble(Range.Maximum) - Convert.ToDouble(Range.Minimum));
                // Measures from Maximum, so 12.5 maps to 150 and Maximum to 0, matching the first
                // tick; Orientation is not consulted.
                return (Convert.ToDouble(Range.Maximum) - Convert.ToDouble(value))*unitSacle;
            }
            return 0;
        }
    }
}
