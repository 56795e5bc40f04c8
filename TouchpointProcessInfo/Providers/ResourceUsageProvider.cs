/*
 * Samples each running process twice, a fixed interval apart, to compute CPU usage along with
 * memory and version details. Run calls Utils.GetProcesses while m_isSecondExecution is false and
 * keys its results by GetId, then sleeps, sets the flag and calls it again. In that second pass
 * GetItemInstance pairs each new sample with its first sample by key, computes CPUUsage with
 * Utils.CalculateCPU and adds the first record to the output list. Save serializes that list and,
 * when caching was enabled, saves the cache used by Utils.GetFileVersionInfo. The flag and the
 * dictionary make the order Run then Save necessary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using TouchpointProcessInfo.Interfaces;
using System.Diagnostics;
using System.IO;

namespace TouchpointProcessInfo.Providers
{
    /// <summary>
    /// Serialized under the base class's root name. The three extra properties are XmlIgnore, so
    /// they only carry data between the two samples and never reach the output.
    /// </summary>
    [XmlRoot("ResourceUsageInfoData")]
    public class ResourceUsageInfoData2 : ResourceUsageInfoData
    {
        [XmlIgnore]
        public TimeSpan TotalProcessorTime { get; set; }

        [XmlIgnore]
        public DateTime RecordTime { get; set; }

        [XmlIgnore]
        public ProcessVersionInfo VersionInfo { get; set; }

        /// <summary>
        /// XmlSerializer requires a public parameterless constructor.
        /// </summary>
        public ResourceUsageInfoData2()
        {

        }
        /// <summary>
        /// The first sample (isSecondExecution false) also reads version info and fills the
        /// descriptive fields. The second sample reads only the identifying and timing values that
        /// are compared.
        /// </summary>
        public ResourceUsageInfoData2(Process p, bool isSecondExecution = false)
        {
            try
            {
                if (!isSecondExecution)
                {
                    VersionInfo = Utils.GetFileVersionInfo(p, ResourceUsageProvider.CacheFile);

                    // check for invalid metrics
                    if (VersionInfo == null)
                    {
                        // A null VersionInfo marks the sample as invalid, and GetItemInstance
                        // discards it.
                        return;
                    }
                    ProductName = VersionInfo.ProductName;
                    Description = VersionInfo.FileDescription;
                    ImageName = Path.GetFileName(VersionInfo.FileName);
                    BasePriority = p.BasePriority;
                }
              
                ProcessName = p.ProcessName;
                MainWindowTitle = p.MainWindowTitle;

                // 1 for a process in an interactive session with a main window, 0 otherwise; this
                // is the same test as DisplayDetailsProvider.IsAllowed.
                ProcessType = p.SessionId == 0 || p.MainWindowHandle == IntPtr.Zero ? 0 : 1;
                Id = p.Id;
                StartTime = p.StartTime;

                MemorySize = p.WorkingSet64;
                RecordTime = DateTime.Now;
                // Captured in both passes so that each pair of samples has matching timing fields.
                TotalProcessorTime = p.TotalProcessorTime;
            }
            catch (Exception ex)
            {
                // the process exited or denied access: the item is not valid
                VersionInfo = null;
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
            }
        }

        /// <summary>
        /// The key that matches the two samples: id, lowercased name and start time, e.g.
        /// "4120-explorer-" followed by the start time text. Including the start time keeps a
        /// reused process id from pairing with a different process.
        /// </summary>
        public string GetId()
        {
            return $"{Id}-{ProcessName.ToLower()}-{StartTime.ToString()}";
        }

    }

    class ResourceUsageProvider : IProcessInfoProvider, IFilterProcessInfo<ResourceUsageInfoData2>
    {
        /// <summary>
        /// Output document; Apps receives only processes matched in both samples.
        /// </summary>
        ProcessInfoList<ResourceUsageInfoData2> m_processInfoList = new ProcessInfoList<ResourceUsageInfoData2>()
            {
                Apps = new List<ResourceUsageInfoData2>()
            };

        /// <summary>
        /// This method is used to add context information
        /// </summary>
        /// <param name="key">contextKey</param>
        /// <param name="value">contextValue</param>
        public void AddAttribute(string key, object value)
        {
            // The Attributes list is created on first use, and each pair is stored as "key=value";
            // key "user" with value 5 gives "user=5".
            if (m_processInfoList.Attributes == null)
            {
                m_processInfoList.Attributes = new List<string>();
            }
            m_processInfoList.Attributes.Add(string.Format("{0}={1}", key, value));
        }

        /// <summary>
        /// Seconds between the two samples.
        /// </summary>
        private const uint WAIT_TIME_CPU_CALCULATION_SECONDS = 2;
        private bool m_isSecondExecution = false;
        /// <summary>
        /// First-sample records keyed by GetId. ToDictionary throws on a duplicate key, in which
        /// case Run logs the error and returns its HResult.
        /// </summary>
        Dictionary<string, ResourceUsageInfoData2> m_processesDict = new Dictionary<string, ResourceUsageInfoData2>();
        /// <summary>
        /// Static so the ResourceUsageInfoData2 constructor can reach it. It stays null when
        /// caching is off, and otherwise holds the cache from the latest Run.
        /// </summary>
        internal static CacheFile CacheFile;

        /// <summary>
        /// This method used to trigger provider to start providing data
        /// </summary>
        /// <param name="settings"></param>
        public int Run(ISettings settings)
        {
            try
            {
                if (settings.IsCachingEnabled)
                {
                    string[] processNamesToCache = null;
                    if (!string.IsNullOrEmpty(ProcessInfoMain.CommandLineArgs.ProcessNameToCache))
                    {
                        // The list is comma-separated and lowercased, so "Chrome,Explorer" becomes
                        // "chrome" and "explorer". There is no trimming, so spaces after commas
                        // stay part of the names.
                        processNamesToCache = ProcessInfoMain.CommandLineArgs.ProcessNameToCache.ToLowerInvariant().Split(',');
                    }
                    else
                    {
                        processNamesToCache = null;
                    }
                    
                    CacheFile = new CacheFile(settings.CacheFile, processNamesToCache, ProcessInfoMain.CommandLineArgs.CacheExpirySeconds);
                }

                m_processesDict = Utils.GetProcesses<ResourceUsageInfoData2>(this, settings).ToDictionary(r=>r.GetId(), r=>r);
                
                Thread.Sleep(TimeSpan.FromSeconds(WAIT_TIME_CPU_CALCULATION_SECONDS));

                m_isSecondExecution = true;

                // With m_isSecondExecution now true, GetItemInstance adds matched records itself
                // and returns null, so the result of this call is not needed.
                Utils.GetProcesses<ResourceUsageInfoData2>(this, settings);

                return 0;
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                return ex.HResult;
            }
        }

        /// <summary>
        /// Method used to save information to file
        /// </summary>
        /// <param name="filePath"></param>
        public void Save(string filePath)
        {
            // Serializes the matched records; the cache is saved only if Run created one.
            Utils.Save<ProcessInfoList<ResourceUsageInfoData2>>(filePath, m_processInfoList);
            if (CacheFile != null)
            {
                CacheFile.Save();
            }
        }
        
        /// <summary>
        /// Method called by the provider for filtering the process list
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool IsAllowed(Process p)
        {
            // No filtering: every process is sampled.
            return true;
        }

        /// <summary>
        /// This method is to return instance of the class.
        /// Can override this method to return a different format class instance
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public ResourceUsageInfoData2 GetItemInstance(Process p)
        {
            try
            {
                // First pass: returns the sample so it ends up in m_processesDict, or null when
                // version info could not be read.
                if (m_isSecondExecution == false)
                {
                    var first = new ResourceUsageInfoData2(p, false);
                    if(first.VersionInfo == null)
                    {
                        return null;
                    }
                    return first;
                    
                }
                else
                {
                    var second = new ResourceUsageInfoData2(p,true);
                    
                    ResourceUsageInfoData2 first = null;

                    // Processes started after the first sample, or whose first sample was
                    // rejected, have no match and are left out.
                    if (m_processesDict.TryGetValue(second.GetId(), out first))
                    {
                        // CPU usage is written onto the first record, which holds the descriptive
                        // fields that the second sample does not read.
                        first.CPUUsage = Utils.CalculateCPU(first, second);
                        m_processInfoList.Apps.Add(first);
                    }
                }
                // Items from the second pass are collected here, never returned.
                return null;
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                return null;
            }
        }
    }
}
