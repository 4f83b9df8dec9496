namespace QuadeRia.Controls
{
    /// <summary>
    /// 输入框失去焦点时发生验证的事件回调函数
    /// </summary>
    public delegate void ValueChanged(object sender, LostFocusEventArgs e);
}
