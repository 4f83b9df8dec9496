using System;

namespace QuadeRia.Common.Utils
{
    /// <summary>
    /// 常用计算
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// 两个 double 之差小于此值即视为相等
        /// </summary>
        private const double Tolerance = 1e-6;

        /// <summary>
        /// 在很小的误差内相等（同为无穷大时也相等）
        /// </summary>
        public static bool Equal(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            return Math.Abs(value1 - value2) < Tolerance;
        }
    }
}
