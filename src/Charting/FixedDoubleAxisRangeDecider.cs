/*
 * Pins the axis range to the Minimum and Maximum properties, which default to 0 and 1, whatever
 * the data. Changing either property reapplies the range at once. Chart events from the base class
 * just reassign the same range.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using QuadeRia.Common.Utils;
using QuadeRia.Common;

namespace QuadeRia.Controls.Charting
{
    public class FixedDoubleAxisRangeDecider : DoubleAxisRangeDeciderBase , IAxisRangeDecider
    {
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(FixedDoubleAxisRangeDecider), new UIPropertyMetadata(1d, onMaximumPropertyChanged));
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        /// <summary>
        /// Static change callbacks forward to the instance method, which recomputes the range.
        /// </summary>
        public static void onMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FixedDoubleAxisRangeDecider).onMaximumPropertyChanged(e);
        }
        public  void onMaximumPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            updateTargetAxisRange();
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(FixedDoubleAxisRangeDecider), new UIPropertyMetadata(0d, onMinimumPropertyChanged));
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public static void onMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FixedDoubleAxisRangeDecider).onMinimumPropertyChanged(e);
        }
        public void onMinimumPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            updateTargetAxisRange();
        }
        /// <summary>
        /// For example, Minimum 2 and Maximum 10 give Range(2, 10). The order of the two values is
        /// not checked here.
        /// </summary>
        protected override void updateTargetAxisRange()
        {
            if (targetDoubleAxis!=null)
                targetDoubleAxis.Range = new Common.Range<double>(Minimum, Maximum);
        }
    }
}
