/*
 * Declares a chart series contract: the dependent-value range of its items source with a change
 * event, lookup of the data point at or nearest either side of a point, and a setter for the mouse
 * position.
 */
using System;
using System.Windows;
using QuadeRia.Common;

namespace QuadeRia.Controls.Charting
{
    public interface ISeries
    {
        event RoutedPropertyChangedEventHandler<Range<IComparable>> ItemsSourceDependentValueRangeChanged;

        /// <summary>
        /// 取得指定点最近的右方的数据
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        DataPoint GetNearestRightDataPoint(Point point);

        /// <summary>
        /// 取得指定点最近的左侧数据
        /// </summary>
        DataPoint GetNearestLeftDataPoint(Point point);

        Range<IComparable> ItemsSourceDependentValueRange { get; }

        DataPoint GetDataPointOnPosition(Point point);

        void SetMousePosition(Point position);
    }
}
