/*
 * Application subclass that raises ThemesChanged when a derived class reports a changed theme.
 */
using System;
using System.Windows;

namespace QuadeRia.Common.Windows
{
    /// <summary>
    /// 应用程序类：换肤（主题）之后通过 ThemesChanged 通知界面，
    /// 缓存了旧主题下界面的控件可以借此丢掉缓存。
    /// </summary>
    public class WPFApplication : Application
    {
        public event EventHandler<ThemeChangedArgs> ThemesChanged;

        /// <summary>
        /// 主题已经更换后调用，引发 ThemesChanged
        /// </summary>
        protected virtual void OnThemesChanged(ThemeChangedArgs e)
        {
            // Copying the handler first means a handler removed after the null check cannot make
            // the call fail.
            EventHandler<ThemeChangedArgs> handler = ThemesChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
