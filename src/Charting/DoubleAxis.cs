/*
 * A numeric axis over doubles that labels values with two decimals and converts a pixel position
 * to a value by linear interpolation over Range. An optional range decider, set through a
 * dependency property, is handed this axis as its target whenever a new one is assigned.
 */
using System.Windows;
using QuadeRia.Common.Utils;
using System;

namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// 数值类型坐标轴，可以制定值区间
    /// </summary>
    public class DoubleAxis : NumberRangeAxis<double>
    {

        static DoubleAxis()
        {
            // Registered in the static constructor so the change callback can be attached; the
            // callback forwards to the instance method.
            RangeDeciderProperty =
                DependencyProperty.Register("RangeDecider", typeof(IAxisRangeDecider), typeof(DoubleAxis),
                new UIPropertyMetadata(null, new PropertyChangedCallback(onRangeDeciderPropertyChanged)));

            TickMarkLabelFormatProperty.OverrideMetadata(typeof(DoubleAxis), new UIPropertyMetadata("{0:F2}"));

        }


        #region dependency properties
        public static readonly DependencyProperty RangeDeciderProperty;
        #endregion


        public IAxisRangeDecider RangeDecider
        {
            get { return (IAxisRangeDecider)GetValue(RangeDeciderProperty); }
            set { SetValue(RangeDeciderProperty, value); }
        }

        public static void onRangeDeciderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DoubleAxis).onRangeDeciderPropertyChanged(e);
        }

        public void onRangeDeciderPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Clearing the property does nothing here; only a newly assigned decider receives this
            // axis.
            if (e.NewValue != null)
            {
                (e.NewValue as IAxisRangeDecider).SetTargetAxis(this);
            }
        }

        public DoubleAxis()
        {
            
        }

        public override IComparable GetValueAtPosition(double position)
        {
            // With no length or no data the result is a boxed int 0, not a double.
            if (TotalLength == 0 || Range.HasData==false)
                return 0;

            if (base.Orientation == AxisOrientation.X)
            {
                // Orientation X maps 0 to Minimum; e.g. Range 10..20, TotalLength 200 and position
                // 50 give 12.5.
                return Range.Minimum + ((Range.Maximum - Range.Minimum)*position)/TotalLength;
            }
            else
            {
                // Other orientations run from Maximum at 0 to Minimum at TotalLength, so the same
                // input gives 17.5; this matches NumberRangeAxis, which puts Maximum at position
                // 0.
                return Range.Minimum + ((Range.Maximum - Range.Minimum)*(1-position/TotalLength));
            }
        }
    }
}
