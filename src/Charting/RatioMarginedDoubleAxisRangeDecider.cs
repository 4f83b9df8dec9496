/*
 * Fits the axis to the combined dependent value range of all series, with margins given as
 * fractions of the data span, not pixels. Without Medium the result does not depend on the axis
 * length. With Medium the ratios are first turned into pixel margins, and the range is then
 * centred and scaled in the same way as the pixel-margin decider. The margin ratios have no change
 * callbacks, so a new value applies at the next chart or series event.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using QuadeRia.Common.Utils;
using QuadeRia.Common;

namespace QuadeRia.Controls.Charting
{
    public class RatioMarginedDoubleAxisRangeDecider : MarginedDoubleAxisRangeDeciderBase, IAxisRangeDecider
    {
        public static readonly DependencyProperty TopMarginRatioProperty = DependencyProperty.Register
            ("TopMarginRatio", typeof(double), typeof(RatioMarginedDoubleAxisRangeDecider), new UIPropertyMetadata(0d, null));
        public double TopMarginRatio
        {
            get { return (double)GetValue(TopMarginRatioProperty); }
            set { SetValue(TopMarginRatioProperty, value); }
        }

        public static readonly DependencyProperty BottomMarginRatioProperty = DependencyProperty.Register
            ("BottomMarginRatio", typeof(double), typeof(RatioMarginedDoubleAxisRangeDecider), new UIPropertyMetadata(0d, null));
        public double BottomMarginRatio
        {
            get { return (double)GetValue(BottomMarginRatioProperty); }
            set { SetValue(BottomMarginRatioProperty, value); }
        }
        protected override void updateTargetAxisRange()
        {
            if (targetDoubleAxis == null)
                return;
            // With no chart or no series the axis falls back to Range(0, 0).
            if (_referenceChart != null && _referenceChart.Series != null && _referenceChart.Series.Count > 0)
            {
                if (!Medium.HasValue)
                {
                    updateTargetAxisRangeDefault();
                }
                else
                {
                    updateTargetAxisRangeSymmetrically();
                }
            }
            else
                targetDoubleAxis.Range = new QuadeRia.Common.Range<double>(0, 0);
        }
        private void updateTargetAxisRangeDefault()
        {
            Range<double> dataDoubleRange = ValueHelper.ToDoubleRange(_referenceChart.Series[0].ItemsSourceDependentValueRange);
            if (_referenceChart.Series.Count > 1)
            {
                for (int i = 1; i < _referenceChart.Series.Count; i++)
                {
                    dataDoubleRange = dataDoubleRange.Add(ValueHelper.ToDoubleRange(_referenceChart.Series[i].ItemsSourceDependentValueRange));
                }

            }
            // Widens the data span by the ratios. Example: data 0..100, TopMarginRatio 0.1,
            // BottomMarginRatio 0.2 give max 110 and min -20, before the optional limits apply.
            double max = (dataDoubleRange.Maximum - dataDoubleRange.Minimum) * TopMarginRatio + dataDoubleRange.Maximum;
            if (Maximum != null && Maximum < max)
                max = Maximum.Value;
            double min = dataDoubleRange.Minimum - (dataDoubleRange.Maximum - dataDoubleRange.Minimum) * BottomMarginRatio;
            if (Minimum != null && Minimum > min)
                min = Minimum.Value;
            targetDoubleAxis.Range = new QuadeRia.Common.Range<double>(min, max);
        }

        private void updateTargetAxisRangeSymmetrically()
        {
            Range<double> dataDoubleRange = ValueHelper.ToDoubleRange(_referenceChart.Series[0].ItemsSourceDependentValueRange);
            if (_referenceChart.Series.Count > 1)
            {
                for (int i = 1; i < _referenceChart.Series.Count; i++)
                {
                    dataDoubleRange = dataDoubleRange.Add(ValueHelper.ToDoubleRange(_referenceChart.Series[i].ItemsSourceDependentValueRange));
                }

            }
            double totalLength = _targetAxis.TotalLength;
            double halfRange = totalLength / 2d;
            double realRatio = 1d;
            // Turns the ratios into pixel margins, treating the data as ratio 1. Example:
            // TotalLength 400 with both ratios 0.1 gives a total of 1.2 and margins of 33.3 pixels
            // each.
            double totalRatio = (1 + TopMarginRatio + BottomMarginRatio);
            double topMargin = TopMarginRatio / totalRatio * totalLength;
            double bottomMargin =BottomMarginRatio / totalRatio * totalLength;
            // realRatio is pixels per data unit, taken from the tighter side of Medium, as in the
            // pixel-margin decider.
            if (dataDoubleRange.Contains(Medium.Value))
            {
                double topRatio = (halfRange - topMargin) / (dataDoubleRange.Maximum - Medium.Value);
                double bottomRatio = (halfRange - bottomMargin) / (Medium.Value - dataDoubleRange.Minimum);
                realRatio = Math.Min(topRatio, bottomRatio);
            }
            else if (dataDoubleRange.Minimum > Medium.Value)
            {
                realRatio = (halfRange - topMargin) / (dataDoubleRange.Maximum - Medium.Value);
            }
            else
            {
                realRatio = (halfRange - bottomMargin) / (Medium.Value - dataDoubleRange.Minimum);
            }

            // realLength is the whole span in data units. Half of it is placed on each side of
            // Medium.
            double realLength = totalLength / realRatio;
            double min = Medium.Value - realLength / 2;
            double max = Medium.Value + realLength / 2;
            // A limit on one end mirrors the other end around Medium, as 2 × Medium minus the
            // limit, to keep symmetry. The Minimum check runs last and wins.
            if (Maximum != null && Maximum < max)
            {
                max = Maximum.Value;
                min = Medium.Value - max + Medium.Value;
            }
            if (Minimum != null && Minimum > min)
            {
                min = Minimum.Value;
                max = Medium.Value - min + Medium.Value;
            }
            targetDoubleAxis.Range = new QuadeRia.Common.Range<double>(min, max);
        }
    }
}
