namespace QuadeRia.Controls
{
    /// <summary>
    /// 系统类型
    /// </summary>
    public enum SysType
    {
        /// <summary>
        /// 主站系统
        /// </summary>
        TorvalixNet,
        /// <summary>
        /// 空系统
        /// </summary>
        Null
    }
}
