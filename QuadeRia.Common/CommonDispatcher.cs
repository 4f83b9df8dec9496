using System.Windows;

namespace QuadeRia.Common
{
    /// <summary>
    /// 界面线程的调度器，供其他线程(如计时器线程)把工作投递回界面线程
    /// </summary>
    public static class CommonDispatcher
    {
        /// <summary>
        /// 当前 Application 的界面线程调度器
        /// </summary>
        public static System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return Application.Current.Dispatcher; }
        }
    }
}
