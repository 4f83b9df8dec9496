using System;

namespace QuadeRia.Common.Windows
{
    /// <summary>
    /// WPFApplication.ThemesChanged 的参数
    /// </summary>
    public class ThemeChangedArgs : EventArgs
    {
    }
}
