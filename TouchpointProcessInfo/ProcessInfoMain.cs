using IXVEVO.TouchpointProcessInfo.LogWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using TouchpointProcessInfo.Interfaces;
using TouchpointProcessInfo.Providers;

namespace TouchpointProcessInfo
{
    /// <summary>
    /// The start: runs the provider named on the command line and saves its XML; its result is the exit code
    /// </summary>
    public class ProcessInfoMain
    {
        private const string LOG_CONFIG_FILE = "log4net.config";

        public static CommandLineArgs CommandLineArgs { get; private set; }

        public static int Main(string[] args)
        {
            // Logging is configured before any logger is taken and outside the try. Every logged
            // failure below therefore uses this configuration.
            using (FileStream configStream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LOG_CONFIG_FILE)))
            {
                CustomXmlConfigurator.Configure(configStream);
            }
            ICustomLog log = CustomerLogManager.GetLogger(typeof(ProcessInfoMain));
            try
            {
                // The static property must be set before Run, because ResourceUsageProvider and
                // WinStoreAppsProvider read it directly.
                CommandLineArgs = CommandLineArgs.Parse(args);
                IProcessInfoProvider provider = GetProvider(CommandLineArgs.Provider);
                foreach (KeyValuePair<string, string> attribute in CommandLineArgs.Attributes)
                {
                    provider.AddAttribute(attribute.Key, attribute.Value);
                }

                log.InfoFormat("Running provider {0}", CommandLineArgs.Provider);
                int result = provider.Run(CommandLineArgs);
                // Runs whatever Run returned, so a failed run still writes what was collected.
                provider.Save(CommandLineArgs.OutputFile);
                log.InfoFormat("Provider {0} returned {1}, output {2}", CommandLineArgs.Provider, result, CommandLineArgs.OutputFile);
                return result;
            }
            catch (ArgumentException ex)
            {
                // Covers bad arguments, unknown providers and any ArgumentException thrown from
                // Run or Save.
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(CommandLineArgs.Usage);
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                // The exception's HResult becomes the process exit code.
                return ex.HResult;
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                return ex.HResult;
            }
            finally
            {
                // In finally, so it runs on every return path, after the last log call.
                CustomerLogManager.Shutdown();
            }
        }

        private static IProcessInfoProvider GetProvider(string name)
        {
            // Provider names ignore case. Parse has already made sure the name is non-empty.
            switch (name.ToLowerInvariant())
            {
                case "resourceusage":
                    return new ResourceUsageProvider();
                case "winstoreapps":
                    return new WinStoreAppsProvider();
                case "displaydetails":
                    return new DisplayDetailsProvider();
                default:
                    throw new ArgumentException("Unknown provider " + name);
            }
        }
    }
}
