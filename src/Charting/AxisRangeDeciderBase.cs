/*
 * Keeps a chart axis's range up to date as its chart changes. SetTargetAxis takes the chart from
 * the axis and subscribes to the chart's size, its series and axes collections, and each series'
 * dependent value range. Every one of these events calls the abstract updateTargetAxisRange, where
 * subclasses compute and assign the range.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Specialized;
using QuadeRia.Common.Utils;

namespace QuadeRia.Controls.Charting
{
    public abstract class AxisRangeDeciderBase : DependencyObject, IAxisRangeDecider
    {
        /// <summary>
        /// Chart whose events are subscribed. It is taken from the target axis's HostingChart.
        /// </summary>
        protected Chart _referenceChart;

        protected AxisBase _targetAxis;

        /// <summary>
        /// Unsubscribes from the previous chart before taking the new axis's chart, so the old
        /// chart no longer drives updates. It then recomputes at once, so the axis is correct
        /// before any event fires.
        /// </summary>
        public virtual void SetTargetAxis(AxisBase axis)
        {
            _targetAxis = axis;

            if (_referenceChart != null)
                detatchEvents(_referenceChart);

            if (axis != null)
            {
                _referenceChart = axis.HostingChart;
            }
            else
            {
                _referenceChart = null;
            }

            if (_referenceChart != null)
                attatchEvents(_referenceChart);

            updateTargetAxisRange();
        }
        protected void attatchEvents(Chart chart)
        {
            chart.SizeChanged += new SizeChangedEventHandler(referenceChart_SizeChanged);
            // Series and Axes must be ObservableCollections. Otherwise the as casts give null, and
            // the loop or subscription throws NullReferenceException.
            ObservableCollection<ISeries> seriesCollection = chart.Series as ObservableCollection<ISeries>;
            foreach (ISeries series in seriesCollection)
            {
                series.ItemsSourceDependentValueRangeChanged += new System.Windows.RoutedPropertyChangedEventHandler<QuadeRia.Common.Range<IComparable>>(series_ItemsSourceDependentValueRangeChanged);
            }
            seriesCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(series_CollectionChanged);

            ObservableCollection<AxisBase> axesCollection = (chart.Axes as ObservableCollection<AxisBase>);
            axesCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(axes_CollectionChanged);

        }
        protected void detatchEvents(Chart chart)
        {
            // Removing with new delegate instances works because delegates compare equal by target
            // and method.
            chart.SizeChanged -= new SizeChangedEventHandler(referenceChart_SizeChanged);
            ObservableCollection<ISeries> seriesCollection = chart.Series as ObservableCollection<ISeries>;
            foreach (ISeries series in seriesCollection)
            {
                series.ItemsSourceDependentValueRangeChanged -= new System.Windows.RoutedPropertyChangedEventHandler<QuadeRia.Common.Range<IComparable>>(series_ItemsSourceDependentValueRangeChanged);
            }
            seriesCollection.CollectionChanged -= new NotifyCollectionChangedEventHandler(series_CollectionChanged);
            ObservableCollection<AxisBase> axesCollection = (chart.Axes as ObservableCollection<AxisBase>);
            axesCollection.CollectionChanged -= new NotifyCollectionChangedEventHandler(axes_CollectionChanged);
        }
        protected void referenceChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            updateTargetAxisRange();
        }

        /// <summary>
        /// Keeps per-series subscriptions in step with the collection: removed series are
        /// unsubscribed, added ones subscribed. A replace supplies both lists. The range is then
        /// recomputed for the new set of series.
        /// </summary>
        protected void series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ISeries series in e.OldItems)
                {
                    series.ItemsSourceDependentValueRangeChanged -= new System.Windows.RoutedPropertyChangedEventHandler<QuadeRia.Common.Range<IComparable>>(series_ItemsSourceDependentValueRangeChanged);
                }
            }
            if (e.NewItems != null)
            {
                foreach (ISeries series in e.NewItems)
                {
                    series.ItemsSourceDependentValueRangeChanged += new System.Windows.RoutedPropertyChangedEventHandler<QuadeRia.Common.Range<IComparable>>(series_ItemsSourceDependentValueRangeChanged);
                }
            }

            updateTargetAxisRange();
        }

        protected void series_ItemsSourceDependentValueRangeChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<QuadeRia.Common.Range<IComparable>> e)
        {
            updateTargetAxisRange();
        }

        void axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            updateTargetAxisRange();
        }

        protected abstract void updateTargetAxisRange();

    }
}
