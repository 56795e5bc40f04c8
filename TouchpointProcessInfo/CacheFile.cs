using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace TouchpointProcessInfo
{
    /// <summary>
    /// Version information of processes by name, kept in a file; entries older than the expiry are dropped on load
    /// </summary>
    public class CacheFile
    {
        private readonly string m_filePath;
        private readonly string[] m_processNamesToCache;
        private readonly List<ProcessVersionInfo> m_entries = new List<ProcessVersionInfo>();

        /// <param name="filePath">cache file</param>
        /// <param name="processNamesToCache">lower case names of the processes to cache, null for all</param>
        /// <param name="cacheExpirySeconds">age after which an entry is read again from the process</param>
        public CacheFile(string filePath, string[] processNamesToCache, int cacheExpirySeconds)
        {
            m_filePath = filePath;
            m_processNamesToCache = processNamesToCache;
            // A missing file starts with an empty cache. A file that cannot be read or parsed is
            // logged, and the cache also starts empty, so a bad file never stops the run.
            if (File.Exists(filePath))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        var entries = (List<ProcessVersionInfo>)new XmlSerializer(typeof(List<ProcessVersionInfo>)).Deserialize(reader);
                        // Only entries newer than now minus the expiry are kept. Example: with
                        // 86400 at 12:00, an entry cached at 12:01 the day before is kept and one
                        // at 11:59 is dropped. A negative expiry puts the cutoff in the future, so
                        // every entry is dropped.
                        DateTime oldest = DateTime.Now.AddSeconds(-cacheExpirySeconds);
                        m_entries.AddRange(entries.Where(e => e.CacheTime > oldest));
                    }
                }
                catch (Exception ex)
                {
                    ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                }
            }
        }

        public ProcessVersionInfo Get(string processName)
        {
            // Matches ignoring case and returns the first match, or null when none matches.
            return m_entries.FirstOrDefault(e => string.Equals(e.ProcessName, processName, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(ProcessVersionInfo versionInfo)
        {
            // The configured names are lower case, so the name is lowered before the lookup. A
            // null list caches every process. An existing entry is not replaced, and Get returns
            // the first one.
            if (m_processNamesToCache == null || m_processNamesToCache.Contains(versionInfo.ProcessName.ToLowerInvariant()))
            {
                // Overwrites any time the caller set, so the expiry counts from the moment of
                // adding.
                versionInfo.CacheTime = DateTime.Now;
                m_entries.Add(versionInfo);
            }
        }

        public void Save()
        {
            Utils.Save(m_filePath, m_entries);
        }
    }
}
