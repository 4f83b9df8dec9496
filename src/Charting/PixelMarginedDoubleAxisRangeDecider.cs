/*
 * Fits the axis to the combined dependent value range of all series. TopMargin and BottomMargin
 * pixels of the axis length are left empty beyond the data. Without Medium the range is the data
 * span widened by the margins. With Medium the range is centred on Medium and scaled so the data
 * and margins fit the wider side. Changing either margin recomputes at once.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using QuadeRia.Common.Utils;
using QuadeRia.Common;

namespace QuadeRia.Controls.Charting
{
    public class PixelMarginedDoubleAxisRangeDecider : MarginedDoubleAxisRangeDeciderBase, IAxisRangeDecider
    {
        public static readonly DependencyProperty TopMarginProperty = DependencyProperty.Register
            ("TopMargin", typeof(double), typeof(PixelMarginedDoubleAxisRangeDecider), new UIPropertyMetadata(0d, onTopMarginPropertyChanged));
        public double TopMargin
        {
            get { return (double)GetValue(TopMarginProperty); }
            set { SetValue(TopMarginProperty, value); }
        }
        public static void onTopMarginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PixelMarginedDoubleAxisRangeDecider).onTopMarginPropertyChanged(e);
        }
        public void onTopMarginPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            updateTargetAxisRange();
        }

        public static readonly DependencyProperty BottomMarginProperty = DependencyProperty.Register
            ("BottomMargin", typeof(double), typeof(PixelMarginedDoubleAxisRangeDecider), new UIPropertyMetadata(0d, onBottomMarginPropertyChanged));
        public double BottomMargin
        {
            get { return (double)GetValue(BottomMarginProperty); }
            set { SetValue(BottomMarginProperty, value); }
        }
        public static void onBottomMarginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PixelMarginedDoubleAxisRangeDecider).onBottomMarginPropertyChanged(e);
        }
        public void onBottomMarginPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            updateTargetAxisRange();
        }

        /// <summary>
        /// With no chart or no series the axis falls back to Range(0, 0).
        /// </summary>
        protected override void updateTargetAxisRange()
        {
            if (targetDoubleAxis==null)
                return;
            if (_referenceChart != null && _referenceChart.Series != null&&_referenceChart.Series.Count>0 &&_targetAxis!=null)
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
            // Combines every series' range with Range.Add, starting from the first series.
            Range<double> dataDoubleRange = ValueHelper.ToDoubleRange(_referenceChart.Series[0].ItemsSourceDependentValueRange);
            if (_referenceChart.Series.Count > 1)
            {
                for (int i = 1; i < _referenceChart.Series.Count; i++)
                {
                    dataDoubleRange = dataDoubleRange.Add(ValueHelper.ToDoubleRange(_referenceChart.Series[i].ItemsSourceDependentValueRange));
                }

            }
            double totalLength = _targetAxis.TotalLength;
            double range = totalLength - TopMargin - BottomMargin;
            // When the margins use up the whole axis length, the raw data range is used, with
            // neither margins nor limits applied.
            if (range <= 0)
            {
                targetDoubleAxis.Range = dataDoubleRange;
                return;
            }
            // Margins become fractions of the pixels left for data. Example: data 0..100,
            // TotalLength 300, TopMargin 20, BottomMargin 30: range is 250, so the ratios are 0.08
            // and 0.12, max is 108 and min is -12. At 0.4 units per pixel this is exactly 20 and
            // 30 pixels.
            double topMarginRatio = (TopMargin / range);
            double bottomMarginRatio = (BottomMargin / range);
            double max = (dataDoubleRange.Maximum - dataDoubleRange.Minimum) * topMarginRatio + dataDoubleRange.Maximum;
            if (Maximum != null && Maximum < max)
                max = Maximum.Value;
            double min = dataDoubleRange.Minimum - (dataDoubleRange.Maximum - dataDoubleRange.Minimum) * bottomMarginRatio;
            if (Minimum != null && Minimum > min)
                min = Minimum.Value;
            targetDoubleAxis.Range = new Common.Range<double>(min, max);
        }
        /// <summary>
        /// Computes realRatio as pixels per data unit. It is chosen so that each side of Medium,
        /// plus its margin, fits in half the axis, and the tighter side wins. Example: TotalLength
        /// 400, TopMargin 20, BottomMargin 40, Medium 50, data 0..80: topRatio = 180/30 = 6 and
        /// bottomRatio = 160/50 = 3.2, so realRatio is 3.2.
        /// </summary>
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
            double halfRange =totalLength/ 2d;
            double realRatio=1d;

            if (dataDoubleRange.Contains(Medium.Value))
            {
                double topRatio = (halfRange - TopMargin) / (dataDoubleRange.Maximum - Medium.Value);
                double bottomRatio = (halfRange - BottomMargin) / (Medium.Value - dataDoubleRange.Minimum);
                realRatio = Math.Min(topRatio, bottomRatio);
            }
            else if (dataDoubleRange.Minimum > Medium.Value)
            {
                // Data lies wholly above Medium, so only the upper half limits the scale.
                realRatio = (halfRange - TopMargin) / (dataDoubleRange.Maximum - Medium.Value);
            }
            else
            {
                // Data lies wholly below Medium, so only the lower half limits the scale.
                realRatio = (halfRange - BottomMargin) / (Medium.Value - dataDoubleRange.Minimum);
            }

            // realLength is the whole axis span in data units. In the example it is 400/3.2 =
            // 125, so the range is -12.5..112.5, and data 0 sits 40 pixels above the bottom.
            double realLength = totalLength / realRatio;
            double min = Medium.Value - realLength / 2;
            double max = Medium.Value + realLength / 2;
            // A limit on one end mirrors the other end around Medium to keep the range symmetric.
            // For example, Medium 50 with Maximum 100 gives min 0. The Minimum check runs after
            // this and may override it.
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

            targetDoubleAxis.Range = new Common.Range<double>(min, max);
        }
    }
}
