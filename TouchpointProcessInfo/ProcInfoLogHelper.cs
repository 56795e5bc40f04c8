using IXVEVO.TouchpointProcessInfo.LogWrapper;
using System;

namespace TouchpointProcessInfo
{
    public enum LogType
    {
        /// <summary>
        /// LogExceptionDetails writes only for ERROR.
        /// </summary>
        ERROR
    }

    /// <summary>
    /// Writes exception details to the log
    /// </summary>
    public static class ProcInfoLogHelper
    {
        public static void LogExceptionDetails(Exception ex, LogType logType)
        {
            ICustomLog log = CustomerLogManager.GetLogger(typeof(ProcInfoLogHelper));
            if (logType == LogType.ERROR)
            {
                // HResult is shown as 8 hex digits; for example, -2147467259 prints as 0x80004005.
                log.Error(string.Format("{0} (HResult 0x{1:X8})", ex.Message, ex.HResult), ex);
            }
        }
    }
}
