namespace IXVEVO.Displays.DisplayHandler.MonitorDetails
{
    using System;
    using System.Diagnostics.Tracing;
    using System.Management;
    using Log;
    using Model;

    /// <summary>
    ///     Reads the EDID block and the active state of a display through WMI (root\WMI WmiMonitorDescriptorMethods).
    /// </summary>
    public class EdidReader
    {
        private readonly ILogger logger;

        public EdidReader(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        ///     Reads the first EDID block of the display with the given uid.
        /// </summary>
        /// <param name="displayUid">The display uid (UIDnnnn).</param>
        /// <returns>The EDID information, null when it can not be read.</returns>
        public EdidInfo ReadEdidInfo(string displayUid)
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM WmiMonitorDescriptorMethods");
                using var results = searcher.Get();
                foreach (ManagementObject queryObj in results)
                {
                    // The "&" before and the "_" after the uid make the match exact, so UID1 does
                    // not match an instance name that carries UID12.
                    if (!queryObj["InstanceName"].ToString().Contains("&" + displayUid + "_")) continue;
                    var inParams = queryObj.GetMethodParameters("WmiGetMonitorRawEEdidV1Block");
                    // Block 0 is the base EDID block. Extension blocks are not read.
                    inParams["BlockId"] = 0;
                    var outParams = queryObj.InvokeMethod("WmiGetMonitorRawEEdidV1Block", inParams, null);
                    // The first matching instance wins. Active comes from the WMI object, not from
                    // the EDID bytes.
                    return new EdidInfo { EdidBlockData = (byte[])outParams["BlockContent"], IsActive = (bool)queryObj["Active"] };
                }

                logger.WriteLog(EventLevel.Warning, $"EdidReader::ReadEdidInfo - No EDID for {displayUid}");
            }
            catch (Exception ex)
            {
                // A WMI failure (missing class, failing method, missing property) is logged and
                // gives null, the same result as no match.
                logger.LogException(ex);
            }

            return null;
        }
    }
}
