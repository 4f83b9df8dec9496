using System;
using System.Diagnostics;
using System.Globalization;

namespace QuadeRia.Common.Helpers
{
    /// <summary>
    /// 程序日志。只用 System.Diagnostics.Trace，不碰 WPF 类型（WinForms 在 Mono 下也会调用）。
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 把格式化后的错误信息和异常写入日志；本身不会抛出异常
        /// </summary>
        public static void LogErrMsg(Exception ex, string format, params object[] args)
        {
            string message;
            try
            {
                message = args == null || args.Length == 0
                    ? format
                    : string.Format(CultureInfo.CurrentCulture, format, args);
            }
            catch (FormatException)
            {
                message = format;
            }
            try
            {
                Trace.TraceError("{0}{1}{2}", message, Environment.NewLine, ex);
                Trace.Flush();
            }
            catch (Exception)
            {
                // 写日志失败时不能再让调用者出错
            }
        }
    }
}
