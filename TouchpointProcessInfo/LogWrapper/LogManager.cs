/*
 * Public entry point that hands out ICustomLog loggers by type or by name and shuts logging down.
 * It wraps each LogManagerInternal call so that a failure yields a silent logger or is ignored
 * rather than thrown.
 */
using System;

namespace IXVEVO.TouchpointProcessInfo.LogWrapper
{
    /// <summary>
    /// CustomerLogManager
    /// </summary>
    public class CustomerLogManager
    {
        public static ICustomLog GetLogger(Type type)
        {
            try
            {
                return new Log(LogManagerInternal.GetLogger(type));
            }
            catch(Exception ex)
            {
                // Fallback logger: a LogInternal around null makes every call on the returned Log
                // a no-op, so callers never receive null.
                return new Log(new LogInternal(null));
            }
        }

        public static ICustomLog GetLogger(string name)
        {
            try
            {
                return new Log(LogManagerInternal.GetLogger(name));
                
            }
            catch (Exception ex)
            {
                return new Log(new LogInternal(null));
            }
        }

        public static void Shutdown()
        {
            try
            {
                // Any failure during shutdown is ignored.
                LogManagerInternal.Shutdown();
            }
            catch (Exception ex)
            {
                
            }
        }
    }
}
