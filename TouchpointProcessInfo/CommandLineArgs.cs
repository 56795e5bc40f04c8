using System;
using System.Collections.Generic;
using TouchpointProcessInfo.Interfaces;

namespace TouchpointProcessInfo
{
    /// <summary>
    /// The arguments of the command line; they are the settings the provider runs with
    /// </summary>
    public class CommandLineArgs : ISettings
    {
        /// <summary>
        /// Printed to the error stream after every argument error.
        /// </summary>
        public const string Usage = "Usage: TouchpointProcessInfo.exe -Provider ResourceUsage|WinStoreApps|DisplayDetails -OutputFile <file.xml>"
            + " [-CacheFile <file>] [-CacheExpirySeconds <seconds, default 86400>] [-ProcessNameToCache <name,name>] [-Attribute <key=value>]...";

        public string Provider { get; private set; }

        public string OutputFile { get; private set; }

        /// <summary>
        /// ResourceUsage: version info cache (caching is on when given); WinStoreApps: the apps to resolve
        /// </summary>
        public string CacheFile { get; private set; }

        /// <summary>
        /// 86400 seconds is one day.
        /// </summary>
        public int CacheExpirySeconds { get; private set; } = 86400;

        public string ProcessNameToCache { get; private set; }

        public List<KeyValuePair<string, string>> Attributes { get; } = new List<KeyValuePair<string, string>>();

        public bool IsCachingEnabled
        {
            // WinStoreApps reads the same file as its input, so for that provider this also
            // reports true.
            get { return !string.IsNullOrEmpty(CacheFile); }
        }

        public static CommandLineArgs Parse(string[] args)
        {
            CommandLineArgs commandLineArgs = new CommandLineArgs();
            // Arguments come in name and value pairs, so the index steps by 2. Names ignore case.
            // A repeated name overwrites the earlier value, except -Attribute, which adds to the
            // list.
            for (int i = 0; i < args.Length; i += 2)
            {
                // An odd count leaves the last name without a value.
                if (i + 1 == args.Length)
                {
                    throw new ArgumentException("Missing value of " + args[i]);
                }
                string value = args[i + 1];
                switch (args[i].ToLowerInvariant())
                {
                    case "-provider":
                        commandLineArgs.Provider = value;
                        break;
                    case "-outputfile":
                        commandLineArgs.OutputFile = value;
                        break;
                    case "-cachefile":
                        commandLineArgs.CacheFile = value;
                        break;
                    case "-cacheexpiryseconds":
                        int seconds;
                        // Any int is accepted, including zero and negative values.
                        if (!int.TryParse(value, out seconds))
                        {
                            throw new ArgumentException("Not a number of seconds: " + value);
                        }
                        commandLineArgs.CacheExpirySeconds = seconds;
                        break;
                    case "-processnametocache":
                        commandLineArgs.ProcessNameToCache = value;
                        break;
                    case "-attribute":
                        int separator = value.IndexOf('=');
                        // Rejects a value with no '=' and a value with an empty key. The value may
                        // be empty or hold more '=': "a=b=c" gives key "a" and value "b=c".
                        if (separator <= 0)
                        {
                            throw new ArgumentException("Attribute is not key=value: " + value);
                        }
                        commandLineArgs.Attributes.Add(new KeyValuePair<string, string>(value.Substring(0, separator), value.Substring(separator + 1)));
                        break;
                    default:
                        throw new ArgumentException("Unknown argument " + args[i]);
                }
            }
            // Checked after the loop, so the order of the arguments does not matter.
            if (string.IsNullOrEmpty(commandLineArgs.Provider) || string.IsNullOrEmpty(commandLineArgs.OutputFile))
            {
                throw new ArgumentException("-Provider and -OutputFile are required");
            }
            return commandLineArgs;
        }
    }
}
