namespace QuadeRia.Controls.Charting
{
    /// <summary>
    /// 坐标轴方向
    /// </summary>
    public enum AxisOrientation
    {
        X, Y
    }
}
