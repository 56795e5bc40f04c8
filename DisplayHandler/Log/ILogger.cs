namespace IXVEVO.Displays.Log
{
    using System;
    using System.Diagnostics.Tracing;

    /// <summary>
    ///     The logger of the display handler.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        ///     Writes a message with its level.
        /// </summary>
        void WriteLog(EventLevel level, string message);

        /// <summary>
        ///     Logs an exception.
        /// </summary>
        void LogException(Exception exception);

        /// <summary>
        ///     Logs an exception with a message.
        /// </summary>
        void LogException(string message, Exception exception);
    }
}
