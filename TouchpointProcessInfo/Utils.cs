using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using TouchpointProcessInfo.Interfaces;
using TouchpointProcessInfo.Providers;

namespace TouchpointProcessInfo
{
    public static class Utils
    {
        /// <summary>
        /// Items of the running processes that the filter allows, built by the filter
        /// </summary>
        public static List<T> GetProcesses<T>(IFilterProcessInfo<T> filter, ISettings settings)
        {
            List<T> items = new List<T>();
            // This is a snapshot: a process that starts after this call is not seen, and one that
            // exits during the loop may still be offered to the filter.
            foreach (Process p in Process.GetProcesses())
            {
                if (filter.IsAllowed(p))
                {
                    T item = filter.GetItemInstance(p);
                    // The filter may build null for a process it cannot describe. Such processes
                    // are dropped, so the list can be shorter than the allowed ones.
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Version information of the process image, from the cache when it holds the process
        /// </summary>
        /// <returns>null when the process image cannot be read</returns>
        public static ProcessVersionInfo GetFileVersionInfo(Process p, CacheFile cacheFile)
        {
            try
            {
                // The lookup uses the process name only, and a null cache just skips both the
                // lookup and the store.
                ProcessVersionInfo versionInfo = cacheFile?.Get(p.ProcessName);
                if (versionInfo == null)
                {
                    // MainModule throws for an exited process or one whose modules cannot be read.
                    // The catch below turns that into null, and nothing is cached then.
                    FileVersionInfo fileVersionInfo = p.MainModule.FileVersionInfo;
                    versionInfo = new ProcessVersionInfo
                    {
                        ProcessName = p.ProcessName,
                        FileName = fileVersionInfo.FileName,
                        ProductName = fileVersionInfo.ProductName,
                        FileDescription = fileVersionInfo.FileDescription
                    };
                    cacheFile?.Add(versionInfo);
                }
                return versionInfo;
            }
            catch (Exception ex)
            {
                // process exited or its image is not accessible
                return null;
            }
        }

        /// <summary>
        /// CPU usage in percent of all cores between two snapshots of a process
        /// </summary>
        public static double CalculateCPU(ResourceUsageInfoData2 first, ResourceUsageInfoData2 second)
        {
            // first must be the earlier snapshot. Example: 500 ms of CPU over 1000 ms on 4 cores
            // gives 500 / 4000 * 100 = 12.5.
            double cpuMs = (second.TotalProcessorTime - first.TotalProcessorTime).TotalMilliseconds;
            double elapsedMs = (second.RecordTime - first.RecordTime).TotalMilliseconds;
            // Equal record times make elapsedMs 0, which gives Infinity or NaN rather than an
            // exception.
            return cpuMs / (elapsedMs * Environment.ProcessorCount) * 100;
        }

        public static void Save<T>(string filePath, T data)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // An existing file is overwritten, not appended to.
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                serializer.Serialize(writer, data);
            }
        }
    }
}
