/*
 * Converts numeric IComparable ranges to double ranges, keeping an empty range empty.
 */
using System;
using System.Globalization;

namespace QuadeRia.Common.Utils
{
    /// <summary>
    /// 值的转换
    /// </summary>
    public static class ValueHelper
    {
        /// <summary>
        /// 把 IComparable 范围（其中是数值）转成同样的 double 范围；没有数据的范围仍没有数据
        /// </summary>
        public static Range<double> ToDoubleRange(Range<IComparable> range)
        {
            if (!range.HasData)
            {
                return new Range<double>();
            }
            return new Range<double>(Convert.ToDouble(range.Minimum, CultureInfo.InvariantCulture),
                Convert.ToDouble(range.Maximum, CultureInfo.InvariantCulture));
        }
    }
}
