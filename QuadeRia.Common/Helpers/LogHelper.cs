using System;
using System.Diagnostics;

namespace QuadeRia.Common.Helpers
{
    /// <summary>
    /// 程序日志，写入 System.Diagnostics.Trace。不碰 WPF 类型（WinForms 在 Mono 下也会调用）。
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 把格式化后的错误信息和异常写入日志
        /// </summary>
        public static void LogErrMsg(Exception ex, string format, params object[] args)
        {
            Trace.TraceError("{0}{1}{2}", string.Format(format, args), Environment.NewLine, ex);
        }
    }
}
