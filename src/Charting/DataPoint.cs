/*
 * Holds one plotted point: its value on each axis, the source object and its position in the
 * chart's plot area.
 */
using System.Windows;

namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// 数据点
    /// </summary>
    public class DataPoint
    {
        /// <summary>
        /// 因变量，对应Y轴，Data为一个对象时，对应此值
        /// </summary>
        public System.IComparable DependentValue
        {
            get;
            set;
        }

        /// <summary>
        /// 自变量，对应X轴，Data为一个对象时，对应此值
        /// </summary>
        public System.IComparable IndependentValue
        {
            get;
            set;
        }

        /// <summary>
        /// 数据对象
        /// </summary>
        public object Data
        {
            get;
            set;
        }

        /// <summary>
        /// 此数据装载在Chart中的PlotArea中的坐标位置
        /// </summary>
        public Point PlotAreaCoordinate
        {
            // CrossBehavior reads this after an arrow key and translates it from the TargetSeries
            // element into the cross's coordinates.
            get;
            set;
        }
    }
}
