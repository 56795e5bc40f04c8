namespace IXVEVO.Displays.Log
{
    using System;
    using System.Diagnostics.Tracing;
    using System.IO;

    /// <summary>
    ///     A logger which appends to DisplayHandler.log beside the assemblies.
    /// </summary>
    public class FileLogger : ILogger
    {
        /// <summary>
        /// The lock is static, so writes from every FileLogger in the process are serialised and
        /// lines do not interleave.
        /// </summary>
        private static readonly object LockObject = new object();

        private readonly string logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DisplayHandler.log");

        public void WriteLog(EventLevel level, string message)
        {
            lock (LockObject)
            {
                // The file is opened and closed for each line, and an IO exception reaches the
                // caller.
                File.AppendAllText(logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
            }
        }

        public void LogException(Exception exception)
        {
            WriteLog(EventLevel.Error, exception.ToString());
        }

        public void LogException(string message, Exception exception)
        {
            // The message and exception text are joined with no separator, so the message must end
            // with its own space or punctuation.
            WriteLog(EventLevel.Error, message + exception);
        }
    }
}
