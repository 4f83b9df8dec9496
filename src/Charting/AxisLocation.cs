namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// 坐标轴位置
    /// </summary>
    public enum AxisLocation
    {
        Top, Bottom, Left, Right
    }
}
