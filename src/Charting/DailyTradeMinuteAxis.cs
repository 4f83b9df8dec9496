/*
 * Maps a trading day's two sessions, 9:30 to 11:30 and 13:00 to 15:00, onto the axis as 240 evenly
 * spaced minutes, so the lunch break takes no length. A static constructor builds a sorted minute
 * table and five fixed label times. Each render places those five ticks at quarters of TotalLength
 * and draws them on the side given by Location. GetValueAtPosition and GetPositionByValue convert
 * between pixel positions and minutes through the same table, scaling by TotalLength/240.
 * getGridLineEndPoints reports the interior tick positions as grid line end points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuadeRia.Common.Utils;

namespace QuadeRia.Controls.Charting
{
    public class DailyTradeMinuteAxis : AxisBase
    {
        /// <summary>
        /// Five label times in axis order; calculateTickMarks places item i at i quarters of
        /// TotalLength, so the fifth entry, 15:00, lands on the far end only while the list holds
        /// exactly five items.
        /// </summary>
        private static List<TimeSpan> _timePointsForTickMarks;
        /// <summary>
        /// The 240 trading minutes in ascending order, 9:30 through 11:29 and then 13:00 through
        /// 14:59; a minute's index in this list is its slot on the axis. The two closing times are
        /// not in the table.
        /// </summary>
        private static List<TimeSpan> _minutes;
        /// <summary>
        /// Session bounds; these initializers run before the static constructor body, which reads
        /// them to build both lists.
        /// </summary>
        private static TimeSpan _openTime1 = new TimeSpan(9, 30, 0);
        private static TimeSpan _closeTime1 = new TimeSpan(11, 30, 0);
        private static TimeSpan _openTime2 = new TimeSpan(13, 0, 0);
        private static TimeSpan _closeTime2 = new TimeSpan(15, 0, 0);

        #region dependency properties

        /// <summary>
        /// Registered with this class as owner, separately from the same-named properties of
        /// NumberRangeAxis; the default is red.
        /// </summary>
        public static readonly DependencyProperty TickMarkColorProperty =
            DependencyProperty.Register("TickMarkColor", typeof(Brush), typeof(DailyTradeMinuteAxis),
                new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));

        public static readonly DependencyProperty TickMarkLabelColorProperty =
            DependencyProperty.Register("TickMarkLabelColor", typeof(Brush), typeof(DailyTradeMinuteAxis),
                new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));

        /// <summary>
        /// The default of 0 makes the draw methods skip the tick line and draw labels only.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkLengthProperty =
            DependencyProperty.Register("MajorTickMarkLength", typeof(double), typeof(DailyTradeMinuteAxis),
                new UIPropertyMetadata((double) 0));

        /// <summary>
        /// Gap in pixels between the axis edge and the label.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkLabelMarginToAxisProperty =
            DependencyProperty.Register("MajorTickMarkLabelMarginToAxis", typeof(double), typeof(DailyTradeMinuteAxis),
                new UIPropertyMetadata((double) 2)); //默认2长度

        #endregion

        static DailyTradeMinuteAxis()
        {
            // Formats the TimeSpan tick values as two-digit hours and minutes, e.g. 09:30; the
            // backslash makes the colon a literal in a TimeSpan custom format.
            TickMarkLabelFormatProperty.OverrideMetadata(typeof (DailyTradeMinuteAxis),
                new UIPropertyMetadata("{0:hh\\:mm}"));

            // 13:00 is absent: 11:30 sits at the midpoint, where the morning session ends and the
            // afternoon session begins on this axis.
            _timePointsForTickMarks = new List<TimeSpan>
                                          {
                                              _openTime1,
                                              new TimeSpan(10, 30, 0),
                                              _closeTime1,
                                              new TimeSpan(14, 0, 0),
                                              _closeTime2
                                          };

            _minutes = new List<TimeSpan>();

            // Adds minute i of each session, 120 per session and 240 in all; e.g. i = 5 adds 9:35
            // and 13:05.
            for (int i = 0; i < 120; i++)
            {
                var ts = new TimeSpan(0, i, 0);
                _minutes.Add(_openTime1.Add(ts));
                _minutes.Add(_openTime2.Add(ts));
            }

            // The interleaved adds leave morning and afternoon minutes mixed; sorting makes index
            // order equal time order, which both position lookups depend on.
            _minutes.Sort();
        }

        /// <summary>
        /// 绘图，最关键，首先计算刻度线值及位置，然后绘图刻度线
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The base draws first, so ticks and labels are painted over whatever it renders.
            base.OnRender(drawingContext);

            // Ticks are rebuilt on every render, so their positions follow the current
            // TotalLength.
            calculateTickMarks();

            drawTickMarks(drawingContext);
        }

        protected void calculateTickMarks()
        {
            MajorTickMarks = null;

            var majorTickmarks = new List<TickMark>();

            // A quarter of the axis; e.g. TotalLength 480 puts 9:30, 10:30, 11:30, 14:00 and 15:00
            // at 0, 120, 240, 360 and 480, one trading hour apart.
            var unitLengh = TotalLength/4;

            for (int i = 0; i < _timePointsForTickMarks.Count; i++)
            {
                var position = unitLengh*i;
                var tickmarkValue = _timePointsForTickMarks[i];
                var tickmark = new TickMark(position, tickmarkValue);
                majorTickmarks.Add(tickmark);
            }

            MajorTickMarks = majorTickmarks;
        }

        protected virtual void drawTickMarks(DrawingContext drawingContext)
        {
            // Nothing is drawn before calculateTickMarks has stored a list.
            if (MajorTickMarks == null || MajorTickMarks.Count == 0)
                return;

            var tickMarkPen = new Pen(TickMarkColor, 1);
            //画点之前先排序
            IEnumerable<TickMark> tms = MajorTickMarks.OrderBy(tickmark => tickmark.Position);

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
            if (MajorTickMarkLength > 0)
            {
                // Left axis: the tick line ends at this control's right edge.
                var startPoint = new Point(ActualWidth - MajorTickMarkLength, tm.Position);
                var endPoint = new Point(ActualWidth, tm.Position);

                DrawingHelper.DrawLine(drawingContext, startPoint, endPoint, tickMarkPen);
            }

            var tmValueLabel = new TextBlock();
            tmValueLabel.Text = string.Format(TickMarkLabelFormat, tm.Value);
            tmValueLabel.Foreground = tickMarkLabelColor;

            // Measuring with unbounded space yields the label's natural size, which is used to
            // right-align it the margin away from the right edge and to center it vertically on
            // the tick.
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
                // Right axis: the tick starts at the left edge, and the label starts
                // MajorTickMarkLabelMarginToAxis pixels from that edge, centered vertically on the
                // tick.
                var startPoint = new Point(0, tm.Position);
                var endPoint = new Point(MajorTickMarkLength  , tm.Position);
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
                // Top axis: the tick rises from the bottom edge; the label is centered
                // horizontally on the tick, and its top sits its full height plus the margin above
                // that edge.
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
                // Bottom axis: the tick hangs from the top edge, and the label's top sits the
                // margin below that edge, centered horizontally on the tick.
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
        /// Drops the first and last ticks, which lie on the axis ends; with the five fixed ticks
        /// this returns the quarter, half and three-quarter positions.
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

        public double MajorTickMarkLength
        {
            get { return (double) GetValue(MajorTickMarkLengthProperty); }
            set { SetValue(MajorTickMarkLengthProperty, value); }
        }

        public double MajorTickMarkLabelMarginToAxis
        {
            get { return (double) GetValue(MajorTickMarkLabelMarginToAxisProperty); }
            set { SetValue(MajorTickMarkLabelMarginToAxisProperty, value); }
        }

        public override IComparable GetValueAtPosition(double position)
        {
            // Each of the 240 minutes gets an equal slot; with TotalLength 480 each slot is 2
            // pixels.
            var unitLength = TotalLength/240;

            if (unitLength > 0)
            {
                var idValue = position/unitLength;

                // Rounds to the nearest slot; e.g. position 100 at length 480 gives index 50,
                // which is 10:20. Math.Round sends halves to the even index, so 119.5 gives 120,
                // which is 13:00.
                var index = Convert.ToInt32(Math.Round(idValue));

                // Clamping keeps positions beyond either end on 9:30 or 14:59, so even position
                // TotalLength returns 14:59, not 15:00.
                if (index < 0)
                    index = 0;

                if (index >= _minutes.Count)
                    index = _minutes.Count - 1;

                return _minutes[index];
            }
            // A zero or negative length falls back to the first minute.
            return _minutes[0];
        }

        public override double GetPositionByValue(IComparable value)
        {
            // Only DateTime values are placed; anything else, including the TimeSpan values
            // GetValueAtPosition returns, maps to position 0.
            if (value is DateTime)
            {
                var dt = (DateTime) value;
                // The date and seconds are dropped so the time can match a table entry.
                var time = new TimeSpan(dt.Hour, dt.Minute, 0);
                // The two closing times are accepted even though the table lacks them, so 11:30
                // and 15:00 get positions; any other time outside the sessions maps to 0.
                if (_minutes.Contains(time) || time == _closeTime1 || time == _closeTime2)
                {
                    var unitLength = TotalLength/240;

                    if (unitLength > 0)
                    {
                        // The count of earlier minutes is the index. For the closing times it is
                        // one past the session's last minute: 11:30 gives 120, the same position
                        // as 13:00, and 15:00 gives 240, the far end. E.g. 10:00 gives 30, which
                        // is 60 pixels at length 480.
                        var index = _minutes.Count(m => m < time);
                        return unitLength*index;
                    }
                    return 0;
                }
                return 0;
            }
            return 0;
        }
    }
}
