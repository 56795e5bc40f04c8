/*
 * Adapts a logger to ICustomLog by forwarding each Debug, Info, Warn, Error and Fatal call, plain
 * or format style, to a LogInternal instance that is held as an untyped object. Every call goes
 * through the LogInternal property, which re-casts the stored object each time, and then through a
 * null-conditional call. A missing or wrongly typed target therefore turns the call into a no-op.
 * Each method also catches and discards any exception, so a failure inside logging never reaches
 * the caller. CustomerLogManager.GetLogger builds instances around the LogInternal returned by
 * LogManagerInternal.
 */
using log4net;
using System;


namespace IXVEVO.TouchpointProcessInfo.LogWrapper
{
    internal class Log : ICustomLog
    {
        #region Variables
        /// <summary>
        /// Stored as object rather than LogInternal; the property below recovers the typed view on
        /// each use.
        /// </summary>
        object _logInternal;
        /// <summary>
        /// Returns the stored object through an 'as' cast, so an object of another class yields
        /// null instead of throwing. For example, passing the log4net ILog itself to the
        /// constructor would silence all output, because it is not a LogInternal.
        /// </summary>
        private LogInternal LogInternal
        {
            get
            {
                // Null storage returns null without attempting the cast.
                if (_logInternal != null)
                {
                    return _logInternal as LogInternal;
                }
                return null;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Accepts any object without checking its type. The check is deferred to each logging call
        /// through LogInternal, so a bad argument shows up only as missing output, never as an
        /// exception here.
        /// </summary>
        public Log(object _log)
        {
            try
            {
                _logInternal = _log;
            }
            catch
            {
                
            }
        }

        #endregion

        #region Function Calls

        /// <summary>
        /// Forwards to LogInternal.Debug. The '?.' skips the call when no LogInternal is held, and
        /// the catch discards anything thrown further down, so the caller sees neither case.
        /// </summary>
        public void Debug(object message)
        {
            try
            {
                LogInternal?.Debug(message);
            }
            catch (Exception exx)
            {
               
            }
        }

        /// <summary>
        /// Same forwarding as the single-argument Debug, with the exception object passed through
        /// so the underlying logger can record it alongside the message.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            try
            {
                LogInternal?.Debug(message, exception);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// The provider governs culture-specific formatting of the arguments, such as the decimal
        /// separator. Any error raised while formatting further down is discarded by the catch
        /// rather than surfacing to the caller.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            try
            {
                LogInternal?.DebugFormat(provider, format, args);
            }
            catch (Exception exx)
            {
               
            }
        }

        /// <summary>
        /// The params overload receives the call site's arguments as one array and hands it on
        /// unchanged; DebugFormat("{0} of {1}", 3, 5) forwards an array of two.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            try
            {
                LogInternal?.DebugFormat(format, args);
            }
            catch (Exception exx)
            {
               
            }
        }

        /// <summary>
        /// Fixed-arity overloads such as this one spare the caller a params array. Each maps to the
        /// matching LogInternal overload with the same argument order.
        /// </summary>
        public void DebugFormat(string format, object arg0)
        {
            try
            {
                LogInternal?.DebugFormat(format, arg0);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Three-argument variant; the arguments fill {0}, {1} and {2} in that order.
        /// </summary>
        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            try
            {
                LogInternal?.DebugFormat(format, arg0, arg1, arg2);
            }
            catch (Exception exx)
            {
               
            }
        }

        public void DebugFormat(string format, object arg0, object arg1)
        {
            try
            {
                LogInternal?.DebugFormat(format, arg0, arg1);
            }
            catch (Exception exx)
            {
                
            }
        }
        /// <summary>
        /// Error-level counterpart of Debug, with the same skip-on-null and swallow-on-throw
        /// behaviour.
        /// </summary>
        public void Error(object message)
        {
            try
            {
                LogInternal?.Error(message);
            }
            catch (Exception exx)
            {
                
            }
        }
        /// <summary>
        /// Passes the exception through unchanged so it can be written with the message at error
        /// level.
        /// </summary>
        public void Error(object message, Exception exception)
        {
            try
            {
                LogInternal?.Error(message, exception);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            try
            {
                LogInternal?.ErrorFormat(format, arg0, arg1, arg2);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Provider-based error formatting; the args array is forwarded as the same array.
        /// </summary>
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            try
            {
                LogInternal?.ErrorFormat(provider, format, args);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            try
            {
                LogInternal?.ErrorFormat(format, arg0, arg1);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void ErrorFormat(string format, object arg0)
        {
            try
            {
                LogInternal?.ErrorFormat(format, arg0);
            }
            catch (Exception exx)
            {
               
            }
        }

        public void ErrorFormat(string format, params object[] args)
        {
            try
            {
                LogInternal?.ErrorFormat(format, args);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Fatal level follows the same pattern. Whether an entry is actually written depends on
        /// the level threshold of the underlying log4net logger, not on anything in this class.
        /// </summary>
        public void Fatal(object message)
        {
            try
            {
                LogInternal?.Fatal(message);
            }
            catch (Exception exx)
            {
               
            }
        }

        /// <summary>
        /// Fatal with an attached exception; a throw from below is discarded like everywhere else
        /// here.
        /// </summary>
        public void Fatal(object message, Exception exception)
        {
            try
            {
                LogInternal?.Fatal(message, exception);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            try
            {
                LogInternal?.FatalFormat(format, arg0, arg1, arg2);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void FatalFormat(string format, object arg0)
        {
            try
            {
                LogInternal?.FatalFormat(format, arg0);
            }
            catch (Exception exx)
            {
              
            }
        }

        public void FatalFormat(string format, params object[] args)
        {
            try
            {
                LogInternal?.FatalFormat(format, args);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// The provider applies to every fatal-level argument formatted from this call.
        /// </summary>
        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            try
            {
                LogInternal?.FatalFormat(provider, format, args);
            }
            catch (Exception exx)
            {
               
            }
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            try
            {
                LogInternal?.FatalFormat(format, arg0, arg1);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Info level with an exception, forwarded without change.
        /// </summary>
        public void Info(object message, Exception exception)
        {
            try
            {
                LogInternal?.Info(message, exception);
            }
            catch (Exception exx)
            {
               
            }
        }

        /// <summary>
        /// Plain info message; a null LogInternal makes this a no-op.
        /// </summary>
        public void Info(object message)
        {
            try
            {
                LogInternal?.Info(message);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            try
            {
                LogInternal?.InfoFormat(format, arg0, arg1, arg2);
            }
            catch (Exception exx)
            {
               
            }
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            try
            {
                LogInternal?.InfoFormat(format, arg0, arg1);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void InfoFormat(string format, object arg0)
        {
            try
            {
                LogInternal?.InfoFormat(format, arg0);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void InfoFormat(string format, params object[] args)
        {
            try
            {
                LogInternal?.InfoFormat(format, args);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Provider-based info formatting, same forwarding as the other provider overloads.
        /// </summary>
        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            try
            {
                LogInternal?.InfoFormat(provider, format, args);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Warn level, with the same skip-on-null and swallow-on-throw behaviour.
        /// </summary>
        public void Warn(object message)
        {
            try
            {
                LogInternal?.Warn(message);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Warn with an attached exception.
        /// </summary>
        public void Warn(object message, Exception exception)
        {
            try
            {
                LogInternal?.Warn(message, exception);
            }
            catch (Exception exx)
            {
              
            }
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            try
            {
                LogInternal?.WarnFormat(format, arg0, arg1);
            }
            catch (Exception exx)
            {
               
            }
        }

        public void WarnFormat(string format, object arg0)
        {
            try
            {
                LogInternal?.WarnFormat(format, arg0);
            }
            catch (Exception exx)
            {
                
            }
        }

        public void WarnFormat(string format, params object[] args)
        {
            try
            {
                LogInternal?.WarnFormat(format, args);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Provider-based warning formatting; arguments are formatted under the given provider.
        /// </summary>
        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            try
            {
                LogInternal?.WarnFormat(provider, format, args);
            }
            catch (Exception exx)
            {
                
            }
        }

        /// <summary>
        /// Last of the warning overloads; like the others, it returns normally even if formatting
        /// or writing failed.
        /// </summary>
        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            try
            {
                LogInternal?.WarnFormat(format, arg0, arg1, arg2);
            }
            catch (Exception exx)
            {
                
            } 
        }
        #endregion
    }
}
