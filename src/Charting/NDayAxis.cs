/*
 * Lays out a date axis of TotalDaysCount evenly spaced day slots across TotalLength, with Days
 * filling slots from index 0 and any remaining slots left empty. Each render draws the first day's
 * year at the origin, recomputes month tick marks from Days, and then draws them for a Top or
 * Bottom location. drawStartYear must run before calculateTickMarks, because the measured label
 * size it stores is what keeps ticks from overlapping the year text. GetValueAtPosition and
 * GetPositionByValue convert between pixel offsets and days, and SetSlidingLabel uses them to
 * place a hover label. Reassigning Days or editing an observable Days collection triggers a
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Globalization;
using System.Collections;
using QuadeRia.Common.Utils;
using System.Collections.Specialized;

namespace QuadeRia.Controls.Charting
{
    public class NDayAxis : AxisBase
    {
        #region fields
        //
        // Definition for NDayAxis
        //
        public static readonly DependencyProperty DaysProperty;
        /// <summary>
        /// Number of slots the axis is divided into; it can exceed Days.Count, leaving room for
        /// days not yet present.
        /// </summary>
        public static readonly DependencyProperty TotalDaysCountProperty;
        public static readonly DependencyProperty MajorTickMarkColorProperty;
        public static readonly DependencyProperty MinorTickMarkColorProperty;
        public static readonly DependencyProperty TickMarkLabelColorProperty;
        public static readonly DependencyProperty MinorTickMarkLengthProperty;

        //
        // Other fields of NDayAxis
        //
        protected List<TickMark> _minorTickMarks;
        /// <summary>
        /// Written by drawStartYear and read by calculateTickMarks as the no-tick zone at the
        /// start; if Days is empty it keeps its previous value.
        /// </summary>
        private Size _currentYearTextBlockSize;
        #endregion fields

        #region methods for Rendering (Temporary location)

        /// <summary>
        /// Order matters: the year label is measured first so that tick calculation can exclude its
        /// width.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // the base class will draw the axis line
            base.OnRender(drawingContext);

            drawStartYear(drawingContext);

            calculateTickMarks();

            drawMajorTickMarks(drawingContext);

            drawMinorTickMarks(drawingContext);
        }

        /// <summary>
        /// Walks the days in steps and emits a major tick at each month change, plus up to three
        /// minor ticks spread across the month that just ended. Null or empty Days, or a zero
        /// length, clears both lists so the draw methods return early.
        /// </summary>
        protected void calculateTickMarks()
        {
            if (Days == null || Days.Count == 0 || TotalLength == 0)
            {
                MajorTickMarks = null;
                _minorTickMarks = null;
                return;
            }

            List<TickMark> tickMarks = new List<TickMark>();
            _minorTickMarks = new List<TickMark>();

            // Example: TotalLength 590 with 60 slots gives 590 / 59 = 10 px per day.
            double intervalLen = TotalLength / (TotalDaysCount - 1);

            DateTime t = Days[0];
            int currentMonth = t.Month;
            double lastPositionBeforeNewMonth = 0;
            double lastMajorTickMarkPosition = 0;
            // Samples fewer days when slots are narrower than 3 px: 1 px per day gives step 3,
            // while 10 px gives max(1, 0.3) = step 1. With step above 1, a month change is caught
            // on the first sampled day of the month, not necessarily its first day.
            int stepSize = (int)Math.Round(Math.Max(1, 3 / intervalLen));
            for (int i = 0; i < TotalDaysCount; i = i + stepSize)
            {
                // Days may be shorter than TotalDaysCount; the walk ends at the last available day
                // instead of indexing past it.
                if (i > Days.Count - 1)
                {
                    break;
                }
                double position = i * intervalLen;
                // The first month never gets a tick at position 0 because currentMonth starts as
                // Days[0].Month.
                if (currentMonth != Days[i].Month)
                {
                    // minor
                    if (intervalLen > 2.5)
                    {
                        // Minor count grows with slot width and is capped at 3: 10 px gives min(3,
                        // 6) = 3, and 3 px gives (int)1.8 = 1. With boundaries at 0 and 300 and
                        // three minors, they land at 75, 150 and 225.
                        int minorCount = Math.Min(3, (int)(3 * (intervalLen / 5)));
                        for (int j = 0; j < minorCount; j++)
                        {
                            double minorPosition = lastPositionBeforeNewMonth + ((j + 1) * (position - lastPositionBeforeNewMonth) / (minorCount + 1));
                            // Minor ticks falling under the year label are dropped.
                            if (minorPosition >= _currentYearTextBlockSize.Width)
                            {
                                TickMark minorTickMark = new TickMark(minorPosition, null);
                                _minorTickMarks.Add(minorTickMark);
                            }
                        }
                    }

                    // The month boundary advances even when the major tick below is suppressed, so
                    // the next month's minors are spaced from this boundary.
                    currentMonth = Days[i].Month;
                    lastPositionBeforeNewMonth = position;


                    // major
                    if (position >= _currentYearTextBlockSize.Width && (position - lastMajorTickMarkPosition) > 20)
                    {
                        TickMark tm = new TickMark(position, Days[i]);
                        tickMarks.Add(tm);
                        lastMajorTickMarkPosition = position;
                    }
                }
            }

            // Each major tick carries the DateTime it marks, which the draw methods cast back to
            // get the month label.
            MajorTickMarks = tickMarks;
        }


        /// <summary>
        /// Measuring with unbounded space yields the text's natural size, which is stored before
        /// drawing. A Top axis bottom-aligns the label and a Bottom axis places it at the top edge;
        /// other locations still measure but draw nothing.
        /// </summary>
        protected void drawStartYear(DrawingContext drawingContext)
        {
            if (Days == null || Days.Count == 0)
            {
                return;
            }

            DateTime d = Days[0];
            string s = d.ToString("yyyy年", DateTimeFormatInfo.InvariantInfo);
            TextBlock tb = new TextBlock();
            tb.Text = s;
            tb.FontSize = 11.5;
            tb.Foreground = TickMarkLabelColor;
            tb.HorizontalAlignment = HorizontalAlignment.Left;
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            _currentYearTextBlockSize = tb.DesiredSize;
            switch (Location)
            {
                case AxisLocation.Top:
                    DrawingHelper.DrawText(drawingContext, tb, new Point(0, this.ActualHeight - _currentYearTextBlockSize.Height));
                    break;
                case AxisLocation.Bottom:
                    DrawingHelper.DrawText(drawingContext, tb, new Point(0, 0));
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// One frozen pen is shared by all minor ticks; freezing makes it read-only for the whole
        /// loop.
        /// </summary>
        protected void drawMinorTickMarks(DrawingContext drawingContext)
        {
            if (_minorTickMarks == null || _minorTickMarks.Count == 0)
            {
                return;
            }

            Pen minorTickMarkPen = new Pen(this.MinorTickMarkColor, 1);
            minorTickMarkPen.Freeze();

            foreach (TickMark tm in _minorTickMarks)
            {
                drawMinorTickMark(drawingContext, minorTickMarkPen, tm);
            }
        }

        protected void drawMinorTickMark(DrawingContext drawingContext, Pen pen, TickMark tm)
        {
            switch (Location)
            {
                case AxisLocation.Top:
                    drawMinorTickMarkTopSide(drawingContext, pen, tm);
                    break;
                case AxisLocation.Bottom:
                    drawMinorTickMarkBottomSide(drawingContext, pen, tm);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// On a Top axis minor ticks rise MinorTickMarkLength from the bottom edge; default 3.0.
        /// </summary>
        protected void drawMinorTickMarkTopSide(DrawingContext drawingContext, Pen pen, TickMark tm)
        {
            Point start = new Point(tm.Position, this.ActualHeight - this.MinorTickMarkLength);
            Point end = new Point(tm.Position, this.ActualHeight);
            DrawingHelper.DrawLine(drawingContext, start, end, pen);
        }

        /// <summary>
        /// On a Bottom axis the tick hangs MinorTickMarkLength down from the top edge, the side
        /// facing the chart.
        /// </summary>
        protected void drawMinorTickMarkBottomSide(DrawingContext drawingContext, Pen pen, TickMark tm)
        {
            Point start = new Point(tm.Position, this.MinorTickMarkLength);
            Point end = new Point(tm.Position, 0);
            DrawingHelper.DrawLine(drawingContext, start, end, pen);
        }

        protected void drawMajorTickMarks(DrawingContext drawingContext)
        {
            if (MajorTickMarks == null || MajorTickMarks.Count == 0)
            {
                return;
            }
            Pen majorTickMarkPen = new Pen(MajorTickMarkColor, 1);
            majorTickMarkPen.Freeze();
            foreach (TickMark tm in MajorTickMarks)
            {
                drawMajorTickMark(drawingContext, majorTickMarkPen, tm);
            }
        }

        private void drawMajorTickMark(DrawingContext drawingContext, Pen pen, TickMark tm)
        {
            switch (Location)
            {
                case AxisLocation.Top:
                    drawMajorTickMarkTopSide(drawingContext, pen, tm);
                    break;
                case AxisLocation.Bottom:
                    drawMajorTickMarkBottomSide(drawingContext, pen, tm);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Major ticks span the full height and are labelled with the month number 1–12, 2 px to
        /// the right. On a Bottom axis the label sits at the top edge.
        /// </summary>
        private void drawMajorTickMarkBottomSide(DrawingContext drawingContext, Pen pen, TickMark tm)
        {
            Point start = new Point(tm.Position, this.ActualHeight);
            Point end = new Point(tm.Position, 0);

            DrawingHelper.DrawLine(drawingContext, start, end, pen);

            TextBlock text = new TextBlock();
            DateTime dt = (DateTime)tm.Value;
            text.Text = dt.Month.ToString();
            text.FontSize = 11.5;
            text.Foreground = TickMarkLabelColor;
            DrawingHelper.DrawText(drawingContext, text, new Point(tm.Position + 2, 0));
        }

        /// <summary>
        /// The Top version measures the label so it can sit flush with the bottom edge.
        /// </summary>
        private void drawMajorTickMarkTopSide(DrawingContext drawingContext, Pen pen, TickMark tm)
        {
            Point start = new Point(tm.Position, 0);
            Point end = new Point(tm.Position, this.ActualHeight);
            DrawingHelper.DrawLine(drawingContext, start, end, pen);
            TextBlock text = new TextBlock();
            DateTime dt = (DateTime)tm.Value;
            text.Text = dt.Month.ToString();
            text.FontSize = 11.5;
            text.Foreground = TickMarkLabelColor;
            text.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            DrawingHelper.DrawText(drawingContext, text, new Point(tm.Position + 2, this.ActualHeight - text.DesiredSize.Height));
        }
        #endregion


        #region public methods

        /// <summary>
        /// Snaps a pixel offset to the nearest day slot. Example at 10 px per day: 34 gives index
        /// 3, with 40−34=6 not below 34−30=4, so Days[3]; 36 moves to index 4, and ties stay left.
        /// Offsets at or below 0, or a zero length, give the first day. Offsets at or past the end,
        /// or slots beyond the available days, give the last day.
        /// </summary>
        public override IComparable GetValueAtPosition(double position)
        {
            double totalLen = TotalLength;
            if (Days == null || Days.Count == 0)
            {
                return null;
            }

            if (totalLen == 0 || position <= 0 || TotalDaysCount < 1)
            {
                return Days[0];
            }

            if (position >= totalLen)
            {
                return Days.Last();
            }

            double intervalLen = totalLen / (TotalDaysCount - 1);
            int index = (int)(position / intervalLen);
            if (index >= Days.Count - 1)
            {
                return Days.Last();
            }

            double left = intervalLen * index;
            double right = intervalLen * (index + 1);
            if ((right - position) < (position - left))
            {
                index++;
            }

            return Days[index];
        }

        /// <summary>
        /// Inverse of GetValueAtPosition, but only for a DateTime equal to an entry in Days,
        /// including its time of day. The first match is used for duplicates. A non-DateTime or
        /// missing value returns 0, the same as the first day.
        /// </summary>
        public override double GetPositionByValue(IComparable value)
        {
            if (Days == null || Days.Count == 0)
            {
                return 0;
            }

            if (value is DateTime)
            {
                DateTime d = (DateTime)value;
                if (Days.Contains(d))
                {
                    double intervalLen = TotalLength / (TotalDaysCount - 1);
                    return intervalLen * Days.IndexOf(d); ;
                }
                return 0;
            }
            return 0;
        }


        /// <summary>
        /// Takes the pointer coordinate along the SlidingLabel's own DependentAxis when set,
        /// otherwise along this axis. The label is hidden when that coordinate is outside
        /// 0..TotalLength or resolves to no value.
        /// </summary>
        public override void SetSlidingLabel(Point position)
        {
            if (SlidingLabel == null)
            {
                return;
            }
            AxisBase realAxis = this;
            if (SlidingLabel.DependentAxis != null)
            {
                realAxis = SlidingLabel.DependentAxis;
            }
            double positionOnAxis;
            if (realAxis.Orientation == AxisOrientation.X)
            {
                positionOnAxis = position.X;
            }
            else
            {
                positionOnAxis = position.Y;
            }

            if (positionOnAxis > realAxis.TotalLength || positionOnAxis < 0)
            {
                SlidingLabel.Visibility = Visibility.Collapsed;
                return;
            }
            IComparable newValue = realAxis.GetValueAtPosition(positionOnAxis);

            if (newValue != null)
            {
                // the pointer is past the last data point while the axis still has room for more days
                if (Days != null && Days.Count < TotalDaysCount && ((DateTime)newValue) == Days.Last())
                {
                    // Clamping keeps the label on the last day's slot instead of following the
                    // pointer into empty slots.
                    double pos = GetPositionByValue(newValue);
                    if (positionOnAxis > pos)
                    {
                        positionOnAxis = pos;
                    }
                }
                SlidingLabel.DisplayValue = newValue;
                updateSlidingLabelSize();
                // A Y axis centres the label vertically on the pointer using top and bottom
                // margins.
                if (Orientation == AxisOrientation.Y)
                {
                    SlidingLabel.Margin = new Thickness(0, positionOnAxis - _slidingLabelHeight / 2, 0, this.ActualHeight - positionOnAxis - _slidingLabelHeight / 2);
                }
                else
                {
                    // An X axis centres the label on the pointer, then clamps it inside the axis.
                    // Example: width 600, label 60, pointer 590 gives left 560 and right −20, so
                    // right becomes 0 and left 540.
                    double left = positionOnAxis - _slidingLabelWidth / 2;
                    if (left < 0)
                    {
                        left = 0;
                    }
                    double right = this.ActualWidth - _slidingLabelWidth - left;
                    if (right < 0)
                    {
                        right = 0;
                        left = this.ActualWidth - _slidingLabelWidth;
                    }
                    if(Location == AxisLocation.Top)
                        SlidingLabel.Margin = new Thickness(left, 0, right, 1);
                    else
                        SlidingLabel.Margin = new Thickness(left, 0, right, 0);
                }

                SlidingLabel.Visibility = Visibility.Visible;
            }
            else
            {
                SlidingLabel.Visibility = Visibility.Collapsed;
            }
        }
        #endregion public methods



        #region dependency properties
        public IList<DateTime> Days
        {
            get { return (IList<DateTime>)GetValue(DaysProperty); }
            set { SetValue(DaysProperty, value); }
        }
        public static void onDaysPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NDayAxis axis = d as NDayAxis;
            axis.onDaysPropertyChanged(e);
        }

        /// <summary>
        /// Moves the CollectionChanged handler from the old collection to the new one, so in-place
        /// edits to an observable list also redraw. A plain list only redraws when reassigned.
        /// </summary>
        public void onDaysPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            INotifyCollectionChanged oldnc = e.OldValue as INotifyCollectionChanged;
            if (oldnc != null)
            {
                oldnc.CollectionChanged -= daysCollectionChanged;
            }

            INotifyCollectionChanged nc = e.NewValue as INotifyCollectionChanged;
            if (nc != null)
            {
                nc.CollectionChanged += daysCollectionChanged;
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Any collection change, whatever its kind, triggers a full re-render and tick
        /// recalculation.
        /// </summary>
        void daysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }



        public int TotalDaysCount
        {
            get { return (int)GetValue(TotalDaysCountProperty); }
            set { SetValue(TotalDaysCountProperty, value); }
        }
        public static void onTotalDaysCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NDayAxis axis = d as NDayAxis;
            axis.onTotalDaysCountPropertyChanged(e);
        }

        public void onTotalDaysCountPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }


        public Brush MajorTickMarkColor
        {
            get { return (Brush)GetValue(MajorTickMarkColorProperty); }
            set { SetValue(MajorTickMarkColorProperty, value); }
        }

        public Brush MinorTickMarkColor
        {
            get { return (Brush)GetValue(MinorTickMarkColorProperty); }
            set { SetValue(MinorTickMarkColorProperty, value); }
        }

        public Brush TickMarkLabelColor
        {
            get { return (Brush)GetValue(TickMarkLabelColorProperty); }
            set { SetValue(TickMarkLabelColorProperty, value); }
        }

        public double MinorTickMarkLength
        {
            get { return (double)GetValue(MinorTickMarkLengthProperty); }
            set { SetValue(MinorTickMarkLengthProperty, value); }
        }
        /// <summary>
        /// Only Days and TotalDaysCount register change callbacks here; the brushes and
        /// MinorTickMarkLength carry defaults only. TotalDaysCount defaults to 60 slots.
        /// </summary>
        static NDayAxis()
        {
            DaysProperty = DependencyProperty.Register("Days", typeof(IList<DateTime>), typeof(NDayAxis), new UIPropertyMetadata(null, onDaysPropertyChanged));
            TotalDaysCountProperty = DependencyProperty.Register("TotalDaysCount", typeof(int), typeof(NDayAxis), new UIPropertyMetadata(60, onTotalDaysCountPropertyChanged));
            MajorTickMarkColorProperty = DependencyProperty.Register("MajorTickMarkColor", typeof(Brush), typeof(NDayAxis), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
            MinorTickMarkColorProperty = DependencyProperty.Register("MinorTickMarkColor", typeof(Brush), typeof(NDayAxis), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
            TickMarkLabelColorProperty = DependencyProperty.Register("TickMarkLabelColor", typeof(Brush), typeof(NDayAxis), new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));
            MinorTickMarkLengthProperty = DependencyProperty.Register("MinorTickMarkLength", typeof(double), typeof(NDayAxis), new UIPropertyMetadata(3.0));
        }
        #endregion
    }
}
