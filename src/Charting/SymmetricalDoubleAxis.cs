/*
 * Lays out major ticks of a DoubleAxis symmetrically around the pixel position of MediumValue,
 * using one shared interval on both sides. calculateInterval chooses that interval from
 * MinMajorTickMarkInterval and the lengths on either side. Tick marks are always added at both
 * ends, with values read back through GetValueAtPosition. When drawing, labels are coloured by
 * comparing each tick's value with MediumValue, and the extreme high or low mark can be skipped
 * through DrawMaxValuesTickMark and DrawMinValuesTickMark.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using QuadeRia.Common.Utils;

namespace QuadeRia.Controls.Charting
{
    public class SymmetricalDoubleAxis : DoubleAxis
    {
        public static readonly DependencyProperty MediumValueProperty;
        public static readonly DependencyProperty TickMarkLabelColorForMediumValueProperty;
        public static readonly DependencyProperty TickMarkLabelColorForHighValueProperty;
        public static readonly DependencyProperty TickMarkLabelColorForLowValueProperty;


        /// <summary>
        /// The list is built as inner ticks before the medium, the medium tick, inner ticks after
        /// it, then both ends. drawTickMarks sorts by position, so this order does not affect
        /// drawing.
        /// </summary>
        protected override void calculateTickMarks()
        {
            if (!Range.HasData)
            {
                MajorTickMarks = null;
                return;
            }
            // The medium position may fall outside 0..TotalLength; the half methods and the check
            // below handle that.
            double positionForMedium = GetPositionByValue(MediumValue);
            double interval = calculateInterval(positionForMedium);
            List<TickMark> tickMarks = new List<TickMark>();
            addTopHalfTickMarks(interval, tickMarks, positionForMedium);

            if (positionForMedium >= 0 && positionForMedium <= TotalLength) //如果平均值在整个范围内，则加上中间的刻度
            {
                TickMark tmForMedium = new TickMark(positionForMedium, MediumValue);
                tickMarks.Add(tmForMedium);
            }

            addBottomHalfTickMarks(interval, tickMarks, positionForMedium);

            // End ticks are always present. Example: length 300, medium at 100, interval 50 gives
            // ticks at 0, 50, 100, 150, 200, 250 and 300.
            tickMarks.Insert(0, new TickMark(0, GetValueAtPosition(0)));
            tickMarks.Add(new TickMark(TotalLength, GetValueAtPosition(TotalLength)));

            MajorTickMarks = tickMarks;
        }

        /// <summary>
        /// Steps away from the medium toward TotalLength, stopping 0.7 interval short of the end so
        /// nothing crowds the end tick. The inner check also keeps ticks clear of the origin when
        /// the medium lies before the start.
        /// </summary>
        private void addBottomHalfTickMarks(double interval, List<TickMark> tickMarks, double positionForMedium)
        {
            if (interval <= 0 || positionForMedium >= TotalLength)
            {
                return;
            }
            for (double position = positionForMedium + interval; position <= TotalLength - interval * 0.7; position += interval)
            {
                if (position >= interval * 0.7)
                {
                    IComparable positionValue = GetValueAtPosition(position);
                    TickMark tm = new TickMark(position, positionValue);
                    tickMarks.Add(tm);
                }
            }
        }

        /// <summary>
        /// Mirror of the bottom half: steps toward 0, stopping within 0.7 interval of the origin,
        /// and skips positions too close to the far end.
        /// </summary>
        private void addTopHalfTickMarks(double interval, List<TickMark> tickMarks, double positionForMedium)
        {
            if (interval <= 0 || positionForMedium <= 0)
            {
                return;
            }
            for (double position = positionForMedium - interval; position >= interval * 0.7; position -= interval)
            {
                if (position <= TotalLength - interval * 0.7)
                {
                    IComparable positionValue = GetValueAtPosition(position);
                    TickMark tm = new TickMark(position, positionValue);
                    tickMarks.Add(tm);
                }
            }
        }

        /// <summary>
        /// Divides each side into as many whole steps of at least MinMajorTickMarkInterval as fit,
        /// then takes the smaller resulting step. Example: medium at 100 of 300 with a minimum of
        /// 45 gives 100/2 = 50 and 200/4 = 50, so 50. If one side fits no step, the other side's
        /// step is used; if neither does, 0 is returned and no inner ticks are added.
        /// </summary>
        private double calculateInterval(double positionForMedium)
        {
            double topLength = positionForMedium;
            double bottumLength = TotalLength - topLength;

            int topCount = (int)(topLength / MinMajorTickMarkInterval);
            int bottomCount = (int)(bottumLength / MinMajorTickMarkInterval);

            double topInterval = 0;
            double bottomInterval = 0;

            if (topCount > 0)
            {
                topInterval = topLength / topCount;
            }
            if (bottomCount > 0)
            {
                bottomInterval = bottumLength / bottomCount;
            }

            double interval = 0;
            if (topInterval > 0 && bottomInterval > 0)
            {
                interval = Math.Min(topInterval, bottomInterval);
            }
            else
            {
                interval = Math.Max(topInterval, bottomInterval);
            }

            return interval;
        }

        /// <summary>
        /// Values are cast to double, so every tick must hold a double, including the end ticks.
        /// Ticks above MediumValue use the high colour, equal ones the medium colour, and lower
        /// ones the low colour.
        /// </summary>
        protected override void drawTickMarks(DrawingContext drawingContext)

        {
            if (MajorTickMarks == null || MajorTickMarks.Count == 0)
            {
                return;
            }
            Pen tickMarkPen = new Pen(this.TickMarkColor, 1);
            var sortedTickMarks = MajorTickMarks.OrderBy(tm => tm.Position);

            List<TickMark> highValueTMs = sortedTickMarks.Where(tm => (double)tm.Value > MediumValue).ToList();
            for (int i = 0; i < highValueTMs.Count; i++)
            {
                // Skips the high-value tick with the smallest position when DrawMaxValuesTickMark
                // is off.
                if (!DrawMaxValuesTickMark && i == 0)
                {
                    continue;
                }
                drawTickMark(drawingContext, tickMarkPen, TickMarkLabelColorForHighValue, highValueTMs[i]);
            }

            // Exact equality selects the medium tick; at most one is drawn even if several match.
            TickMark mediumValueTM = sortedTickMarks.Where(tm => (double)tm.Value == MediumValue).FirstOrDefault();
            if (mediumValueTM != null)
            {
                drawTickMark(drawingContext, tickMarkPen, TickMarkLabelColorForMediumValue, mediumValueTM);
            }

            List<TickMark> lowValueTMs = sortedTickMarks.Where(tm => (double)tm.Value < MediumValue).ToList();
            for (int i = 0; i < lowValueTMs.Count; i++)
            {
                // Skips the low-value tick with the largest position when DrawMinValuesTickMark is
                // off.
                if (!DrawMinValuesTickMark && i == lowValueTMs.Count - 1)
                {
                    continue;
                }
                drawTickMark(drawingContext, tickMarkPen, TickMarkLabelColorForLowValue, lowValueTMs[i]);
            }
        }

        public double MediumValue
        {
            get { return (double)GetValue(MediumValueProperty); }
            set { SetValue(MediumValueProperty, value); }
        }

        public Brush TickMarkLabelColorForMediumValue
        {
            get { return (Brush)GetValue(TickMarkLabelColorForMediumValueProperty); }
            set { SetValue(TickMarkLabelColorForMediumValueProperty, value); }
        }

        public Brush TickMarkLabelColorForHighValue
        {
            get { return (Brush)GetValue(TickMarkLabelColorForHighValueProperty); }
            set { SetValue(TickMarkLabelColorForHighValueProperty, value); }
        }

        public Brush TickMarkLabelColorForLowValue
        {
            get { return (Brush)GetValue(TickMarkLabelColorForLowValueProperty); }
            set { SetValue(TickMarkLabelColorForLowValueProperty, value); }
        }
        static SymmetricalDoubleAxis()
        {
            // MediumValue defaults to 0.0. The label colours have no change callbacks here.
            MediumValueProperty = DependencyProperty.Register("MediumValue", typeof(double), typeof(SymmetricalDoubleAxis), new UIPropertyMetadata(0.0));
            TickMarkLabelColorForMediumValueProperty = DependencyProperty.Register("TickMarkLabelColorForMediumValue", typeof(Brush), typeof(SymmetricalDoubleAxis), new UIPropertyMetadata(new SolidColorBrush(Colors.White)));
            TickMarkLabelColorForHighValueProperty = DependencyProperty.Register("TickMarkLabelColorForHighValue", typeof(Brush), typeof(SymmetricalDoubleAxis), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
            TickMarkLabelColorForLowValueProperty = DependencyProperty.Register("TickMarkLabelColorForLowValue", typeof(Brush), typeof(SymmetricalDoubleAxis), new UIPropertyMetadata(new SolidColorBrush(Colors.Green)));
        }
    }

    /// <summary>
    /// Immutable pair of a pixel offset along an axis and the value shown there. NDayAxis stores
    /// DateTime, or null for its minor ticks, and SymmetricalDoubleAxis expects double.
    /// </summary>
    public class TickMark
    {
        public double Position { get; private set; }

        public IComparable Value { get; private set; }

        public TickMark(double position, IComparable value)
        {
            this.Position = position;
            this.Value = value;
        }
    }
}
