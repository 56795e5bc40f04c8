/*
 * Holds a log4net ILog as an untyped object and forwards each level-specific call to it, one call
 * per method with no extra work. The LOG property re-casts the stored object on every call, and
 * each method uses a null-conditional call. A LogInternal built with null, or with an object that
 * is not an ILog, therefore silently discards messages. Unlike Log, no method here catches
 * exceptions, so anything thrown by log4net propagates to the caller, which in the shown code is
 * Log.
 */
using log4net;
using System;


namespace IXVEVO.TouchpointProcessInfo.LogWrapper
{
    internal class LogInternal
    {
        #region Variables
        /// <summary>
        /// Untyped storage. LogManagerInternal passes in the result of
        /// log4net.LogManager.GetLogger, or null when that call failed.
        /// </summary>
        private object _log;
        /// <summary>
        /// Public typed view of the stored logger. 'as' yields null both for null and for any
        /// non-ILog object, so the two cases look the same to callers.
        /// </summary>
        public ILog LOG
        {
            get
            {
                if(_log!=null)
                {
                    return _log as ILog;
                }
                return null;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The parameter shadows the field name, hence the explicit 'this.' on assignment; no type
        /// check is made here.
        /// </summary>
        public LogInternal(object _log)
        {
            this._log = _log;
        }

        #endregion

        #region Function Calls

        /// <summary>
        /// Each forwarding method evaluates LOG anew. A null result skips the call entirely, so
        /// nothing is formatted or written.
        /// </summary>
        public void Debug(object message)
        {
            LOG?.Debug(message);
        }

        /// <summary>
        /// Passes the exception to log4net so it is rendered with the message.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            LOG?.Debug(message, exception);
        }
        /// <summary>
        /// log4net uses the given IFormatProvider when formatting args, so culture-dependent values
        /// such as numbers follow that provider.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            LOG?.DebugFormat(provider, format, args);
        }

        /// <summary>
        /// The params array is passed on as the same array, not copied into a new one here.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            LOG?.DebugFormat(format, args);
        }

        public void DebugFormat(string format, object arg0)
        {
            LOG?.DebugFormat(format, arg0);
        }

        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            LOG?.DebugFormat(format, arg0, arg1, arg2);
        }
        public void DebugFormat(string format, object arg0, object arg1)
        {
            LOG?.DebugFormat(format, arg0, arg1);
        }
        /// <summary>
        /// Error and the remaining levels repeat the same one-line forwarding pattern; an exception
        /// from log4net is not caught here.
        /// </summary>
        public void Error(object message)
        {
            LOG?.Error(message);
        }

        public void Error(object message, Exception exception)
        {
            LOG?.Error(message, exception);
        }
        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            LOG?.ErrorFormat(format, arg0, arg1, arg2);
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            LOG?.ErrorFormat(provider, format, args);
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            LOG?.ErrorFormat(format, arg0, arg1);
        }

        public void ErrorFormat(string format, object arg0)
        {
            LOG?.ErrorFormat(format, arg0);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            LOG?.ErrorFormat(format, args);
        }
        /// <summary>
        /// Fatal level, forwarded directly.
        /// </summary>
        public void Fatal(object message)
        {
            LOG?.Fatal(message);
        }

        public void Fatal(object message, Exception exception)
        {
            LOG?.Fatal(message, exception);
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            LOG?.FatalFormat(format, arg0, arg1, arg2);
        }

        public void FatalFormat(string format, object arg0)
        {
            LOG?.FatalFormat(format, arg0);
        }

        public void FatalFormat(string format, params object[] args)
        {
            LOG?.FatalFormat(format, args);
        }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            LOG?.FatalFormat(provider, format, args);
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            LOG?.FatalFormat(format, arg0, arg1);
        }

        /// <summary>
        /// Info level with an exception, forwarded directly.
        /// </summary>
        public void Info(object message, Exception exception)
        {
            LOG?.Info(message, exception);
        }

        public void Info(object message)
        {
            LOG?.Info(message);
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            LOG?.InfoFormat(format, arg0, arg1, arg2);
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            LOG?.InfoFormat(format, arg0, arg1);
        }

        public void InfoFormat(string format, object arg0)
        {
            LOG?.InfoFormat(format, arg0);
        }

        public void InfoFormat(string format, params object[] args)
        {
            LOG?.InfoFormat(format, args);
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            LOG?.InfoFormat(provider, format, args);
        }

        /// <summary>
        /// Warn level, forwarded directly.
        /// </summary>
        public void Warn(object message)
        {
            LOG?.Warn(message);
        }

        public void Warn(object message, Exception exception)
        {
            LOG?.Warn(message, exception);
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            LOG?.WarnFormat(format, arg0, arg1);
        }

        public void WarnFormat(string format, object arg0)
        {
            LOG?.WarnFormat(format, arg0);
        }

        public void WarnFormat(string format, params object[] args)
        {
            LOG?.WarnFormat(format, args);
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            LOG?.WarnFormat(provider, format, args);
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            LOG?.WarnFormat(format, arg0, arg1, arg2);
        }
        #endregion
    }
}
