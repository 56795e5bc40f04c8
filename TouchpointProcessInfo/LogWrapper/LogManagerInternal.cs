/*
 * Calls log4net.LogManager directly to build LogInternal wrappers and to shut log4net down. Any
 * exception is turned into an inert LogInternal(null) or ignored.
 */
using log4net;
using System;

namespace IXVEVO.TouchpointProcessInfo.LogWrapper
{
    /// <summary>
    /// LogManagerInternal
    /// </summary>
    public class LogManagerInternal
    {
        internal static LogInternal GetLogger(Type type)
        {
            try
            {
                return new LogInternal(log4net.LogManager.GetLogger(type));
            }
            catch (Exception ex)
            {
                // Callers always get an object back, so no null check is needed upstream; this
                // object simply logs nothing.
                return new LogInternal(null);
            }
        }

        internal static LogInternal GetLogger(string name)
        {
            try
            {
                return new LogInternal(log4net.LogManager.GetLogger(name));

            }
            catch (Exception ex)
            {
                // Same inert fallback for lookup by name.
                return new LogInternal(null);
            }
        }

        internal static void Shutdown()
        {
            try
            {
                // Shuts down log4net's repositories and closes their appenders, so it belongs
                // after the last message that must be written.
                log4net.LogManager.Shutdown();
            }
            catch (Exception ex)
            {

            }

        }

    }
}
