/*
 * Resolves display names of Windows Store apps. It reads a serialized list of
 * WinStoreAppsInstallData from the file named on the command line and passes each entry's
 * ResourceString to the shell function SHLoadIndirectString, keeping only entries that resolve.
 * Run fills m_winStoreAppsDataList and Save serializes it with Utils.Save, so Save must follow
 * Run. The process filter hooks return fixed values.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using TouchpointProcessInfo.Interfaces;

namespace TouchpointProcessInfo.Providers
{
    class WinStoreAppsProvider : IProcessInfoProvider, IFilterProcessInfo<WinStoreAppsInstallData>
    {
        /// <summary>
        /// Created lazily, by AddAttribute or on the first resolved entry; it stays null if neither
        /// happens.
        /// </summary>
        List<WinStoreAppsInstallData> m_winStoreAppsDataList;

        /// <summary>
        /// P/Invoke into shlwapi. CharSet.Unicode with ExactSpelling binds the export named exactly
        /// SHLoadIndirectString and passes strings as UTF-16.
        /// </summary>
        [DllImport("shlwapi.dll", BestFitMapping = false, CharSet = CharSet.Unicode, ExactSpelling = true,
             ThrowOnUnmappableChar = true)]
        public static extern Int32 SHLoadIndirectString(string pszSource, StringBuilder pszOutBuf, Int32 cchOutBuf,
             IntPtr ppvReserved);

        /// <summary>
        /// Attributes are discarded; the only effect is to make sure the list exists.
        /// </summary>
        public void AddAttribute(string key, object value)
        {
            if (m_winStoreAppsDataList == null)
            {
                m_winStoreAppsDataList = new List<WinStoreAppsInstallData>();
            }
        }

        /// <summary>
        /// This method used to trigger provider to start providing data
        /// </summary>
        public int Run(ISettings settings)
        {
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(List<WinStoreAppsInstallData>));

                // The cache file path comes from the command-line arguments, not from settings. A
                // missing or unreadable file throws and is reported as the HResult.
                using (StreamReader sr = new StreamReader(ProcessInfoMain.CommandLineArgs.CacheFile))
                {
                    List<WinStoreAppsInstallData> winStoreAppsInstallDataList = deserializer.Deserialize(sr) as List<WinStoreAppsInstallData>;

                    foreach (WinStoreAppsInstallData winStoreAppsData in winStoreAppsInstallDataList)
                    {
                        // A buffer of 2048 characters, whose capacity is passed as the size limit
                        // for the resolved name.
                        StringBuilder sb = new StringBuilder(2048);
                        int hresult = SHLoadIndirectString(winStoreAppsData.ResourceString, sb, sb.Capacity, IntPtr.Zero);
                        // Zero is S_OK. Entries that fail to resolve are dropped without logging.
                        if (hresult == 0)
                        {
                            // The new object copies only DisplayName, Index and ResourceString, so
                            // other fields of the cached entry are not carried over.
                            WinStoreAppsInstallData resolvedAppData = new WinStoreAppsInstallData();
                            
                            resolvedAppData.DisplayName = Convert.ToString(sb);
                            resolvedAppData.Index = winStoreAppsData.Index;
                            resolvedAppData.ResourceString = winStoreAppsData.ResourceString;
                            
                            if (m_winStoreAppsDataList == null)
                            {
                                m_winStoreAppsDataList = new List<WinStoreAppsInstallData>();
                            }
                            m_winStoreAppsDataList.Add(resolvedAppData);
                        }
                    }
                    // Returns 0 even when no entry resolved.
                    return 0;
                }    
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
            try
            {
                // Write errors are logged and not rethrown.
                Utils.Save(filePath, m_winStoreAppsDataList);
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
            }
        }
        
        /// <summary>
        /// Method called by the provider for filtering the process list
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool IsAllowed(Process p)
        {
            return true;
        }

        /// <summary>
        /// This method is to return instance of the class.
        /// Can override this method to return a different format class instance
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public WinStoreAppsInstallData GetItemInstance(Process p)
        {
            // No per-process items for this provider.
            return null;
        }
    }
}
