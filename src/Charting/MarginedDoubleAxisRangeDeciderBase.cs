/*
 * Shared settings for deciders that fit the axis to the data with margins. Minimum and Maximum are
 * optional limits, and null means no limit. Medium, when set, makes subclasses centre the range on
 * that value. These properties have no change callbacks, so a new value takes effect at the next
 * chart, series or margin event.
 */
using System.Windows.Controls;
using System.Windows;
using QuadeRia.Common.Utils;
using QuadeRia.Common;

namespace QuadeRia.Controls.Charting
{
    public abstract class MarginedDoubleAxisRangeDeciderBase : DoubleAxisRangeDeciderBase, IAxisRangeDecider
    {
        /// <summary>
        /// Lower limit: a computed minimum below it is raised to it.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register
            ("Minimum", typeof(double?), typeof(MarginedDoubleAxisRangeDeciderBase), new UIPropertyMetadata(null, null));
        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Upper limit: a computed maximum above it is lowered to it.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register
            ("Maximum", typeof(double?), typeof(MarginedDoubleAxisRangeDeciderBase), new UIPropertyMetadata(null, null));
        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty MediumProperty = DependencyProperty.Register
            ("Medium", typeof(double?), typeof(MarginedDoubleAxisRangeDeciderBase), new UIPropertyMetadata(null, null));
        public double? Medium
        {
            get { return (double?)GetValue(MediumProperty); }
            set { SetValue(MediumProperty, value); }
        }
        protected abstract override void updateTargetAxisRange();
    }
}
