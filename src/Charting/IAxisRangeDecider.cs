namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// 用于决定坐标轴区间的接口
    /// </summary>
    public interface IAxisRangeDecider
    {
        /// <summary>
        /// 设置对应的坐标轴
        /// </summary>
        /// <param name="axis"></param>
        void SetTargetAxis(AxisBase axis);
    }
}
