/*
 * Discovers the monitors attached to a Windows machine and builds one MonitorModel per monitor.
 * EnumerateDisplays runs a fixed pipeline. It reads the current display topology, then collects
 * device names and uids from the EnumDisplayMonitors callback. It keeps entries whose uid appears
 * in a WMI output-technology map and attaches a physical monitor handle to each. It then fills
 * current and maximum modes, a display-config friendly name, and EDID, serial, capability and DDC
 * data. Steps share state through fields (displayMode, the static monitorInfos,
 * ResolutionUidCollection), so they must run in this order. Most steps catch and log their own
 * exceptions, leaving models partly filled instead of failing.
 */
namespace IXVEVO.Displays.DisplayHandler.MonitorDetails
{
    using Enumerator;
    using Factory;
    using Interop;
    using Log;
    using Model;
    using Structures;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.Tracing;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    ///     A class which is holding the display information.
    /// </summary>
    public class DisplayEnumerator
    {
        /// <summary>
        ///     Mode index for the current display settings.
        /// </summary>
        private const int EnumCurrentSettings = -1;

        /// <summary>
        ///     A member variable for layout
        /// </summary>
        private DisplayConfigTopologyId displayMode;

        /// <summary>
        ///     A member variable for the logger handler.
        /// </summary>
        private ILogger logger;

        /// <summary>
        ///     A member variable for the monitor information enumeration
        /// </summary>
        private static List<MonitorInfoWithHandle> monitorInfos;

        /// <summary>
        ///     A member variable for the physical monitor count.
        /// </summary>
        private uint physicalMonitorsCount;

        /// <summary>
        ///     A member variable for minitor handler .
        /// </summary>
        private PhysicalMonitor[] physicalMonitorArray;

        /// <summary>
        ///     A member variable for the display id and video output technology dictionary.
        /// </summary>
        private Dictionary<string, uint> videoOutput = new Dictionary<string, uint>();

        /// <summary>
        ///     Gets or sets holds the uid and screen information for display detection. 
        /// </summary>
        public Dictionary<string, Screen> ResolutionUidCollection { get; set; }

        /// <summary>
        ///     Constructor of <see cref="DisplayEnumerator" />.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public DisplayEnumerator(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        ///     Method to enumerate displays
        /// </summary>
        /// <returns> A taskcompletion of monitorModel</returns>
        public async Task<List<MonitorModel>> EnumerateDisplays()
        {
            // The method contains no await, so every step, including the Thread.Sleep retry waits,
            // runs on the calling thread before the returned task completes. displayMode must be
            // set before FillHandleDeviceCollection because the enumeration callback reads it.
            // ResolutionUidCollection must be filled before FetchBasicInfo, which iterates its
            // keys.
            var monitorModelSet = new List<MonitorModel>();
            this.displayMode = this.GetDisplayMode();
            this.logger.WriteLog(EventLevel.Informational, string.Format("Display Mode -> :{0}", this.displayMode));
            // Models are created only in this step; every later step updates the models already in
            // the list and never adds to it.
            this.FillHandleDeviceCollection(ref monitorModelSet);
            this.FillUidofDisplay();
            this.GetCurrentScaleAndLayout(ref monitorModelSet);
            this.GetMaxOfScaleAndLayout(ref monitorModelSet);

            // The friendly name set here is overwritten by GetEdidCapability whenever EDID yields
            // a model name or a serial number. It therefore survives only for monitors that
            // FetchBasicInfo processes with both of those left empty, or for monitors
            // FetchBasicInfo never reaches.
            this.ConstructBasicDisplayModel(ref monitorModelSet);

            this.FetchBasicInfo(ref monitorModelSet);
            return monitorModelSet;
        }

        /// <summary>
        ///     Reads the WMI, EDID, capability and DDC information of every detected display.
        /// </summary>
        /// <param name="monitorModelSet">The monitor models to fill.</param>
        public void FetchBasicInfo(ref List<MonitorModel> monitorModelSet)
        {
            // Walks the uids found by FillUidResolutionCollection rather than the model list. A
            // uid with no matching model is skipped through FillWmiofDisplay's false result. A
            // model whose uid was not enumerated there gets no EDID, capability or DDC data. One
            // exception ends the loop for all remaining uids.
            try
            {
                if (ResolutionUidCollection?.Keys == null) return;
                foreach (var displayUid in ResolutionUidCollection?.Keys)
                {
                    // FillWmiofDisplay returns true whenever a model with this uid exists, even
                    // when every WMI read failed, so processing continues with whatever EdidBlock
                    // the model already held.
                    var readFromwmi = FillWmiofDisplay(displayUid, ref monitorModelSet);
                    if (!readFromwmi) continue;
                    var readFromEdid = GetSerialNumber(displayUid, out string serialNumber, ref monitorModelSet);
                    // With a serial read, CheckDdcWorking matches on that serial, so it finds the
                    // model only if the model's SerialNumber equals it after GetEdidCapability has
                    // filled the EDID data.
                    if (readFromEdid)
                    {
                        logger.WriteLog(EventLevel.Informational, serialNumber + " is not in registry,hence reading from monitor.");
                        GetEdidCapability(displayUid, ref monitorModelSet);
                        CheckDdcWorking(serialNumber, ref monitorModelSet);
                    }
                    else
                    {
                        logger.WriteLog(EventLevel.Error,
                            $"{displayUid} Serial number read failed from edid ");
                        // The uid is passed instead of a serial here. GetEdidCapability copies the
                        // uid into an empty SerialNumber, which lets CheckDdcWorking match the
                        // model by it.
                        GetEdidCapability(displayUid, ref monitorModelSet);
                        CheckDdcWorking(displayUid, ref monitorModelSet);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Probes DDC/CI on the first model whose SerialNumber equals the given value by reading
        /// the brightness VCP feature through the model's physical monitor handle. The call's
        /// boolean result goes into IsDdcWorking. A failed probe is retried once after a
        /// three-second wait, so an unresponsive monitor adds about three seconds. The break means
        /// later models with the same serial are never probed. A null serialNumber throws at
        /// Equals, which is caught and logged.
        /// </summary>
        internal void CheckDdcWorking(string serialNumber, ref List<MonitorModel> monitorModelSet)
        {
            try
            {
                // The loop runs over a copy of the list, but the models are shared references, so
                // setting IsDdcWorking changes the entries in monitorModelSet.
                var monitorModelSetList = new List<MonitorModel>(monitorModelSet);
                foreach (var monitorModel in monitorModelSetList)
                {
                    if (serialNumber.Equals(monitorModel.SerialNumber))
                    {
                        var vcpValue = 0;
                        // The read value in vcpValue is not used; only whether the read succeeded
                        // is kept.
                        var outResult = MonitorVcpHandler.GetVcpFeature(monitorModel.MonitorHandle, (byte)VcpControlCode.BrightnessControl, out vcpValue);
                        monitorModel.IsDdcWorking = outResult;
                        logger.WriteLog(EventLevel.Informational,
                            $"{monitorModel.ModelName} # DDC is Working status :{monitorModel.IsDdcWorking}");
                        if (!monitorModel.IsDdcWorking)
                        {
                            this.logger.WriteLog(EventLevel.Informational, "Retrying DDC check....");
                            Thread.Sleep(3000);
                            outResult = MonitorVcpHandler.GetVcpFeature(monitorModel.MonitorHandle, (byte)VcpControlCode.BrightnessControl, out vcpValue);
                            monitorModel.IsDdcWorking = outResult;
                            logger.WriteLog(EventLevel.Informational,
                                $"{monitorModel.ModelName}## DDC is Working :{monitorModel.IsDdcWorking}");
                            if (monitorModel.IsDdcWorking == false)
                            {
                                logger.WriteLog(EventLevel.Informational, "###---Removing Item from main list---###");
                            }
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Works on the first model whose Uid matches, in two passes. The first pass fills EDID
        /// data through the parser and then ensures the naming fields are set. UserFriendlyName
        /// becomes ModelName when that is present. Otherwise ModelName becomes "UnKnown" and the
        /// friendly name becomes the serial; with no serial, it keeps its value or falls back to
        /// "Generic PnP Monitor". An empty SerialNumber falls back to the Uid. Example: empty
        /// ModelName and serial "S1" give ModelName "UnKnown" and UserFriendlyName "S1". The second
        /// pass reads and parses the capability string.
        /// </summary>
        internal void GetEdidCapability(string monitorModelUid, ref List<MonitorModel> monitorModelSet)
        {
            try
            {
                List<MonitorModel> monitorModelSetList = new List<MonitorModel>(monitorModelSet);
                this.logger.WriteLog(EventLevel.Informational, "GetEdidCapability: Creating monitor model with all collected data.");
                foreach (var monitorModel in monitorModelSetList)
                {
                    if (monitorModelUid.Equals(monitorModel.Uid))
                    {
                        this.logger.WriteLog(EventLevel.Informational, "\t ####### Display UID: " + monitorModel.Uid);
                        CreatorFactory.EdidParserInstance.FillEdidData(monitorModel);
                        if (monitorModel.ModelName == "" || string.IsNullOrEmpty(monitorModel.ModelName))
                        {
                            this.logger.WriteLog(EventLevel.Warning, monitorModel.Uid + " \t ProductNameDescription Empty! assigning unknown");
                            monitorModel.ModelName = "UnKnown";
                            if (string.IsNullOrEmpty(monitorModel.SerialNumber) || monitorModel.SerialNumber == "")
                            {
                                monitorModel.SerialNumber = monitorModel.Uid;
                                if (string.IsNullOrEmpty(monitorModel.UserFriendlyName) ||
                                    monitorModel.UserFriendlyName == "")
                                {
                                    this.logger.WriteLog(EventLevel.Warning, "Edid is failing assigning genricpnp as Monitor model UserFriendlyName: " + monitorModel.SerialNumber);
                                    monitorModel.UserFriendlyName = "Generic PnP Monitor";
                                }
                            }
                            else
                            {
                                monitorModel.UserFriendlyName = monitorModel.SerialNumber;
                                this.logger.WriteLog(EventLevel.Informational, "Monitor model UserFriendlyName: " + monitorModel.SerialNumber);
                            }
                        }
                        else
                        {
                            monitorModel.UserFriendlyName = monitorModel.ModelName;
                            this.logger.WriteLog(EventLevel.Informational, "Monitor model UserFriendlyName: " + monitorModel.UserFriendlyName);
                        }

                        // In the empty-ModelName branch the serial was already set to the Uid when
                        // empty, so this check matters when ModelName was present but no serial
                        // was read.
                        if (string.IsNullOrEmpty(monitorModel.SerialNumber) || monitorModel.SerialNumber == "")
                        {
                            monitorModel.SerialNumber = monitorModel.Uid;
                            this.logger.WriteLog(EventLevel.Warning, "Failed to read Serialnumber from Edid Assighning UId as serial number " + monitorModel.SerialNumber);
                        }

                        if (!string.IsNullOrEmpty(monitorModel.UserFriendlyName) && monitorModel.UserFriendlyName != "")
                        {
                            break;
                        }
                        monitorModel.UserFriendlyName = "Generic PnP Monitor";
                        this.logger.WriteLog(EventLevel.Warning, "Edid is failing assigning genricpnp as Monitor model UserFriendlyName: " + monitorModel.SerialNumber);
                        break;
                    }
                }
                var monitorModelCopySet = new List<MonitorModel>(monitorModelSet);
                foreach (var monitorModel in monitorModelCopySet)
                {
                    if (monitorModelUid.Equals(monitorModel.Uid))
                    {
                        // Up to three capability reads through the physical monitor handle. After
                        // each empty result the loop sleeps one second, including after the third,
                        // so a silent monitor costs three reads and about three seconds. count
                        // goes 1, 2, 3 and the count != 3 test then ends the loop. The first
                        // non-empty string is logged and parsed into the model.
                        var count = 0;
                        do
                        {
                            monitorModel.CapabilityString = CreatorFactory.CapabilityParserInstance.GetMonitorCapabilities(monitorModel.MonitorHandle);
                            count++;
                            if (string.IsNullOrEmpty(monitorModel.CapabilityString))
                            {
                                this.logger.WriteLog(EventLevel.Warning, "Capability string is null, Retrying...");
                                Thread.Sleep(1000);
                            }
                            else
                            {
                                this.logger.WriteLog(EventLevel.Informational, "Monitor" + monitorModel.Uid + " Capability read success ");
                                this.logger.WriteLog(EventLevel.Informational, monitorModel.CapabilityString ?? "");
                                CreatorFactory.CapabilityParserInstance.ParseCapability(monitorModel);
                                break;
                            }
                        } while (count != 3);
                        if (string.IsNullOrEmpty(monitorModel.CapabilityString))
                        {
                            this.logger.WriteLog(EventLevel.Warning, "Removing " + monitorModel.Uid);
                            this.logger.WriteLog(EventLevel.Error, "Capability string read attempts completed removing monitor from MonitorModelSet ");
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        /// <summary>
        /// Returns true only when a model with this uid exists and the EDID parser returns
        /// something other than string.Empty; in every other case serialNumber stays string.Empty.
        /// A model with a null Uid makes Equals throw, and the exception reaches the caller's
        /// catch.
        /// </summary>
        internal bool GetSerialNumber(string displayUid, out string serialNumber, ref List<MonitorModel> monitorModels)
        {
            bool returnValue = false;
            serialNumber = string.Empty;
            var monitorModel = monitorModels
                .Where(model => model.Uid.Equals(displayUid));
            if (monitorModel.Any())
            {
                serialNumber = CreatorFactory.EdidParserInstance
                .GetSerialNumber(monitorModel.First());
                if (serialNumber != string.Empty)
                {
                    returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the first model with this uid and copies its EDID block and active state from the
        /// WMI EDID reader. A null result is retried: each failure sleeps two seconds before the
        /// counter is checked. retryCount runs 0, 1, 2, 3, so the loop gives up after the fourth
        /// failed read, about eight seconds in. EdidBlock and ActiveStatus are then left unchanged.
        /// The return value reports only that the model exists.
        /// </summary>
        internal bool FillWmiofDisplay(string displayUid, ref List<MonitorModel> monitorModelSet)
        {
            var monitorModel = monitorModelSet.Where(model => model.Uid.Equals(displayUid)).FirstOrDefault();
            if (monitorModel != null)
            {
                int retryCount = 0;
                while (true)
                {
                    var readEdid = CreatorFactory.EdidReaderInstance.ReadEdidInfo(displayUid);
                    if (readEdid != null)
                    {
                        logger.WriteLog(EventLevel.Informational, $"{displayUid} WMI read :Success");
                        monitorModel.EdidBlock = readEdid.EdidBlockData;
                        monitorModel.ActiveStatus = readEdid.IsActive;
                        break;
                    }
                    else
                    {
                        logger.WriteLog(EventLevel.Error, $"{displayUid} WMI read :Failed");
                        Thread.Sleep(2000);
                        if (retryCount == 3)
                        {
                            break;
                        }
                        retryCount++;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        ///     A method to construct display model.
        /// </summary>
        /// <param name="monitorModelSet"></param>
        private void ConstructBasicDisplayModel(ref List<MonitorModel> monitorModelSet)
        {
            try
            {
                this.logger.WriteLog(EventLevel.Informational, "\tInside ConstructDisplayModel");
                /*remove modelset item with empty uid*/
                var monitorModelSlist = new List<MonitorModel>(monitorModelSet);
                // The loop enumerates monitorModelSet while removing from the copy, so the
                // enumerated list is never modified. Models with an empty Uid are left out of this
                // pass only; they stay in monitorModelSet untouched.
                foreach (var monitorModelS in monitorModelSet)
                {
                    if (string.IsNullOrEmpty(monitorModelS.Uid) || monitorModelS.Uid == "")
                    {
                        this.logger.WriteLog(EventLevel.Informational, "UID is null,so removing from MonitorModelSet");
                        monitorModelSlist.Remove(monitorModelS);
                    }
                }

                foreach (var monitorModel in monitorModelSlist)
                {
                    this.logger.WriteLog(EventLevel.Informational, "####### Display uid : " + monitorModel.Uid + " ###### ");
                    // The name comes from the active display path whose source GDI name equals
                    // DeviceName; when nothing matches, the name from MonitorEnum is kept.
                    // connectionType is ignored, and every model is marked External and Connected.
                    // A Win32Exception from the display-config queries is caught below and leaves
                    // the remaining models unprocessed.
                    this.GetMonitorFriendlyName(monitorModel.DeviceName, out string monitorFriendlyName, out int connectionType);
                    if (!string.IsNullOrEmpty(monitorFriendlyName))
                    {
                        monitorModel.UserFriendlyName = monitorFriendlyName;
                    }
                    this.logger.WriteLog(EventLevel.Informational, "UserFriendlyName is " + monitorModel.UserFriendlyName);
                    monitorModel.MonitorType = MonitorConnectionType.External;
                    monitorModel.MonitorConnectionState = MonitorState.Connected;
                }
            }
            catch (Exception e)
            {
                this.logger.LogException(e);
            }
        }

        /// <summary>
        ///     A method to get display mode.
        /// </summary>
        /// <returns>Display config topology id.</returns>
        private DisplayConfigTopologyId GetDisplayMode()
        {
            // Reads the topology of the current display database (internal, clone, extend or
            // external) through QueryDisplayConfig. The path and mode arrays are only sized for
            // the call and their contents are not read. Zero comes back if the buffer-size query
            // fails. MonitorEnum compares the result against External.
            var displayConfigTopologyId = DisplayConfigTopologyId.Zero;
            var result = WinApi.GetDisplayConfigBufferSizes(
                QueryDeviceConfigFlags.QdcDatabaseCurrent,
                out uint numberOfPaths,
                out uint numberOfModes);

            if (result == (int)WinErrors.ErrorSuccess)
            {
                var displayConfigPathInfo = new DisplayConfigPathInfo[numberOfPaths];
                var displayConfigModeInfo = new DisplayConfigModeInfo[numberOfModes];

                WinApi.QueryDisplayConfig(
                    QueryDeviceConfigFlags.QdcDatabaseCurrent,
                    ref numberOfPaths,
                    displayConfigPathInfo,
                    ref numberOfModes,
                    displayConfigModeInfo,
                    out displayConfigTopologyId);
            }

            return displayConfigTopologyId;
        }

        /// <summary>
        ///     A method which fills the uid and screen collection of the displays.
        /// </summary>
        private void FillUidofDisplay()
        {
            // Replaces the whole collection on each call; FetchBasicInfo later iterates its keys.
            this.ResolutionUidCollection = this.FillUidResolutionCollection();
        }

        /// <summary>
        ///     A method which is obtaining the display UIDs and associated display spec.
        /// </summary>
        /// <returns>A dictionary comprising of Uid and Screen object.</returns>
        public Dictionary<string, Screen> FillUidResolutionCollection()
        {
            // Enumerates at two levels. EnumDisplayDevices with a null name and flag 0 walks
            // adapters until it fails. For each adapter name, flag 1 walks that adapter's monitors
            // and returns the device interface name in DeviceID. From an ID of the form
            // P#Q#a&b&c&d#R the uid is d, the fourth &-part of the third #-part. The first entry
            // per uid wins and Default_Monitor IDs are skipped. An ID with too few parts throws;
            // the exception is caught and the uids gathered so far are returned.
            Dictionary<string, Screen> displayIDs = new Dictionary<string, Screen>();
            try
            {
                this.logger.WriteLog(EventLevel.Informational, "Filling UID-Resolution collection");
                var displayDevice = new DisplayDevice();
                displayDevice.cb = Marshal.SizeOf(displayDevice);

                for (uint adapterId = 0;
                    WinApi.EnumDisplayDevices(null, adapterId, ref displayDevice, 0);
                    adapterId++)
                {
                    var adapterName = displayDevice.DeviceName;
                    uint displayId = 0;
                    while (WinApi.EnumDisplayDevices(adapterName, displayId, ref displayDevice, 1))
                    {
                        // Entries with neither a name nor an ID are skipped by moving to the next
                        // monitor index without resetting the struct.
                        if (string.IsNullOrEmpty(displayDevice.DeviceName) && string.IsNullOrEmpty(displayDevice.DeviceID)) { displayId++; continue; }
                        string[] deviceInfo = null;
                        // The Screen is looked up for every monitor entry, including those not
                        // added below.
                        var screenObject = this.GetDisplayResolution(displayDevice.DeviceName);
                        if (displayDevice.DeviceID.Contains("#") && displayDevice.DeviceID.Contains("&"))
                        {
                            deviceInfo = displayDevice.DeviceID.Split('#')[2].Split('&');
                        }
                        if (deviceInfo != null && !displayIDs.ContainsKey(deviceInfo[3]) && !displayDevice.DeviceID.Contains("Default_Monitor"))
                        {
                            displayIDs.Add(deviceInfo[3], screenObject);
                            logger.WriteLog(EventLevel.Informational, deviceInfo[3]);
                        }
                        // A fresh struct with cb set to its size is needed before each
                        // EnumDisplayDevices call, so no data from the previous monitor carries
                        // over.
                        displayDevice = new DisplayDevice();
                        displayDevice.cb = Marshal.SizeOf(displayDevice);
                        displayId++;
                    }
                }
                this.logger.WriteLog(EventLevel.Informational, "Leaving FillUidResolutionCollection");
            }
            catch (Exception e)
            {
                this.logger.LogException("Unable to set display feature. ", e);
            }

            return displayIDs;
        }

        /// <summary>
        ///     A method to get the display resolution from original handle.
        /// </summary>
        /// <param name="displayName">The display name</param>
        /// <returns>Screen object</returns>
        private Screen GetDisplayResolution(string displayName)
        {
            // Returns the Screen that ScreenObject.GetMonitor resolves for the name;
            // ScreenInstance only holds it in between.
            ScreenObject screenObject = new ScreenObject();
            screenObject.ScreenInstance = screenObject.GetMonitor(displayName);
            return screenObject.ScreenInstance;
        }

        /// <summary>
        ///     A method to fill the dictionary of upto five displays
        /// </summary>
        private void FillHandleDeviceCollection(ref List<MonitorModel> monitorModelSet)
        {
            // For each entry from the enumeration callback, asks Windows how many physical
            // monitors sit behind its HMONITOR and fetches their handles. It then builds a
            // MonitorModel with that entry's device name, friendly name and uid. The model is
            // added only when its uid is new to the list and present in the WMI output-technology
            // map, so entries GetVideoOutputTechnology skipped never become models. A failed count
            // query throws; the exception is caught below and stops processing of later entries,
            // keeping models already added.
            try
            {
                this.logger.WriteLog(EventLevel.Informational, "Entering FillHandleDeviceNameCollection");
                MonitorInfoWithHandle[] monitors = this.GetMonitorsWithHandle();
                this.videoOutput = this.GetVideoOutputTechnology();
                if (monitors.Length != 0)
                {
                    // index chooses which physical monitor handle an entry receives. In the
                    // duplicate case MonitorEnum adds one entry per monitor under the same
                    // HMONITOR, so consecutive entries see the same set of physical monitors.
                    // Example with a count of 2 and entries A then B: A takes element 0 and index
                    // becomes 1; B takes element 1, index reaches 2 and wraps to 0.
                    int index = 0;
                    foreach (var monitorInfo in monitors)
                    {
                        if (
                            !WinApi.GetNumberOfPhysicalMonitorsFromHMONITOR(
                                monitorInfo.MonitorHandle,
                                ref this.physicalMonitorsCount))
                        {
                            var lastErr = WinApi.GetLastError();
                            var err = Marshal.GetLastWin32Error();
                            throw new Exception("Cannot get monitor count!");
                        }

                        // physicalMonitorsCount is a field that MonitorEnum also writes; here it
                        // has just been refreshed for this entry's HMONITOR before sizing the
                        // array.
                        this.physicalMonitorArray = new PhysicalMonitor[this.physicalMonitorsCount];
                        if (
                            WinApi.GetPhysicalMonitorsFromHMONITOR(
                                monitorInfo.MonitorHandle,
                                this.physicalMonitorsCount,
                                this.physicalMonitorArray))
                        {
                            bool isDupliacte = false;
                            bool isAdded = false;
                            var monitorModel = new MonitorModel
                            {
                                DeviceName = monitorInfo.MonitorInfo.DeviceName,
                                UserFriendlyName = monitorInfo.UserFriendlyName,
                                Uid = monitorInfo.Uid
                            };

                            this.logger.WriteLog(EventLevel.Informational, monitorModel.Uid + " : Processing");
                            this.logger.WriteLog(EventLevel.Informational, string.Format("{0} : {1}", monitors.Length, physicalMonitorsCount));
                            if (monitorModelSet.Any(montr => montr.Uid == monitorModel.Uid))
                            {
                                this.logger.WriteLog(EventLevel.Informational, monitorModel.Uid + " : Allready exists");
                                isAdded = true;
                            }
                            this.logger.WriteLog(EventLevel.Informational, string.Format("{0} : {1}", monitors.Length, physicalMonitorsCount));
                            if (!isAdded)
                            {
                                if (this.physicalMonitorsCount > 1)
                                {
                                    isDupliacte = true;
                                    this.logger.WriteLog(EventLevel.Informational, "#######DUPLICATE#####");
                                }
                                else
                                {
                                    this.logger.WriteLog(EventLevel.Informational, "#######OTHER#####");
                                }
                                if (this.videoOutput != null && this.videoOutput.ContainsKey(monitorModel.Uid) && physicalMonitorArray.Length > index)
                                {
                                    monitorModel.MonitorHandle = physicalMonitorArray[index].hPhysicalMonitor;
                                    this.logger.WriteLog(EventLevel.Informational, "####Adding " + monitorModel.Uid + " in MonitorModelSet");
                                    monitorModelSet.Add(monitorModel);
                                }
                            }
                            
                            // The index advances for a duplicate entry even when the entry was not
                            // added because its uid was missing from the WMI map. Any
                            // non-duplicate entry, or one whose uid was already present, resets it
                            // to 0.
                            if (isDupliacte)
                            {
                                index++;
                                if (index == this.physicalMonitorsCount)
                                {
                                    index = 0;
                                }
                            }
                            else
                            {
                                index = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.LogException(e);
            }
            this.logger.WriteLog(EventLevel.Informational, "Leaving FillHandleDeviceNameCollection");
        }

        /// <summary>
        ///     A method to get monitor handle, callback method.
        /// </summary>
        /// <returns>A array of monitor info along with handle.</returns>
        private MonitorInfoWithHandle[] GetMonitorsWithHandle()
        {
            // monitorInfos is static, so every instance shares it. It is replaced here and then
            // filled by MonitorEnum, which EnumDisplayMonitors calls once per display monitor
            // before returning.
            monitorInfos = new List<MonitorInfoWithHandle>();
            WinApi.EnumDisplayMonitors(
                IntPtr.Zero,
                IntPtr.Zero,
                this.MonitorEnum,
                IntPtr.Zero);

            return monitorInfos.ToArray();
        }

        /// <summary>
        ///     A method to get monitor frindly name
        /// </summary>
        /// <param name="sourceDeviceName">The source device name .</param>
        /// <param name="monitorFriendlyName">The monitory friendly name</param>
        /// <param name="connectionType">The connection type.</param>
        private void GetMonitorFriendlyName(string sourceDeviceName, out string monitorFriendlyName, out int connectionType)
        {
            // Scans only active display paths, and both configuration queries throw Win32Exception
            // with the error code on failure. For each path it requests the source's GDI name;
            // when that matches sourceDeviceName ordinally, it requests the target's friendly
            // name. The loop does not stop at a match, so when several paths share the source the
            // last one sets the name. connectionType becomes 1 if any matching target uses
            // internal output technology.
            monitorFriendlyName = string.Empty;
            connectionType = 0;
            var result = WinApi.GetDisplayConfigBufferSizes(
                QueryDeviceConfigFlags.QdcOnlyActivePaths,
                out uint numberOfPaths,
                out uint numberOfModes);

            if (result != (int)WinErrors.ErrorSuccess)
            {
                throw new Win32Exception(result);
            }

            var displayConfigPathInfo = new DisplayConfigPathInfo[numberOfPaths];
            var displayConfigModeInfo = new DisplayConfigModeInfo[numberOfModes];

            result = WinApi.QueryDisplayConfig(
                QueryDeviceConfigFlags.QdcOnlyActivePaths,
                ref numberOfPaths,
                displayConfigPathInfo,
                ref numberOfModes,
                displayConfigModeInfo,
                IntPtr.Zero);

            if (result != (int)WinErrors.ErrorSuccess)
            {
                throw new Win32Exception(result);
            }

            foreach (var path in displayConfigPathInfo)
            {
                var displayconfigSourceDeviceName = new DisplayconfigSourceDeviceName();
                displayconfigSourceDeviceName.header.type =
                    DisplayconfigDeviceInfoType.DisplayconfigDeviceInfoGetSourceName;
                // header.type selects the request, and header.size must equal the size of the
                // struct passed so DisplayConfigGetDeviceInfo fills the right layout.
                displayconfigSourceDeviceName.header.size = (uint)Marshal.SizeOf(displayconfigSourceDeviceName);
                displayconfigSourceDeviceName.header.adapterId = path.sourceInfo.adapterId;
                displayconfigSourceDeviceName.header.id = path.sourceInfo.id;
                WinApi.DisplayConfigGetDeviceInfo(ref displayconfigSourceDeviceName);

                if (string.CompareOrdinal(sourceDeviceName, displayconfigSourceDeviceName.viewGdiDeviceName) != 0) continue;
                var displayconfigTargetDeviceName = new DisplayconfigTargetDeviceName();
                displayconfigTargetDeviceName.header.type = DisplayconfigDeviceInfoType.DisplayconfigDeviceInfoGetTargetName;
                displayconfigTargetDeviceName.header.size = (uint)Marshal.SizeOf(typeof(DisplayconfigTargetDeviceName));
                displayconfigTargetDeviceName.header.adapterId = path.sourceInfo.adapterId;
                // The target request pairs the source's adapterId with the target id from the same
                // path.
                displayconfigTargetDeviceName.header.id = path.targetInfo.id;
                WinApi.DisplayConfigGetDeviceInfo(ref displayconfigTargetDeviceName);
                monitorFriendlyName = displayconfigTargetDeviceName.monitorFriendlyDeviceName;
                if (path.targetInfo.outputTechnology == DisplayconfigVideoOutputTechnology.DisplayconfigOutputTechnologyInternal)
                {
                    connectionType = 1;
                }
            }
        }

        /// <summary>
        ///     Gets Monitor via callback.
        /// </summary>
        /// <param name="hMonitor">The monitor handle</param>
        /// <param name="hdcMonitor">The handle device context</param>
        /// <param name="lprcMonitor">A pointer to Rect</param>
        /// <param name="dwData">The data</param>
        /// <returns>true if callback is success</returns>
        private bool MonitorEnum(
            IntPtr hMonitor,
            IntPtr hdcMonitor,
            ref Rect lprcMonitor,
            IntPtr dwData)
        {
            // EnumDisplayMonitors calls this once per HMONITOR. It reads the monitor's GDI source
            // name and builds a map of every monitor device on every adapter, keyed by device
            // interface ID. It then resolves the first monitor device on this source. Based on the
            // physical monitor count, the StateFlags of all devices and the topology in
            // displayMode, it appends zero or more MonitorInfoWithHandle entries to monitorInfos.
            // Each entry carries this HMONITOR and a uid parsed from a device ID. Returning true
            // keeps the enumeration going.
            var monitorInfoEx = new MonitorInfoEx();
            monitorInfoEx.Size = Marshal.SizeOf(monitorInfoEx);
            WinApi.GetMonitorInfo(hMonitor, ref monitorInfoEx);

            var displayDevice = new DisplayDevice();
            displayDevice.cb = Marshal.SizeOf(displayDevice);
            var listIdCollections = new Dictionary<string, DisplayDevice>();

            for (uint id = 0; WinApi.EnumDisplayDevices(null, id, ref displayDevice, 0); id++)
            {
                var adapterName = displayDevice.DeviceName;
                uint displayId = 0;
                while (WinApi.EnumDisplayDevices(adapterName, displayId, ref displayDevice, 1))
                {
                    if (string.IsNullOrEmpty(displayDevice.DeviceName) && string.IsNullOrEmpty(displayDevice.DeviceID)) { displayId++; continue; }
                    // The map is rebuilt on every callback and keeps the first device seen for
                    // each interface ID.
                    if (!listIdCollections.ContainsKey(displayDevice.DeviceID))
                    {
                        logger.WriteLog(EventLevel.Informational, $"{displayDevice.DeviceID} - {displayDevice.DeviceName} - {displayDevice.StateFlags}");
                        listIdCollections.Add(displayDevice.DeviceID, displayDevice);
                    }
                    displayDevice = new DisplayDevice();
                    displayDevice.cb = Marshal.SizeOf(displayDevice);
                    displayId++;
                }
            }

            // The source name is saved because monitorInfoEx.DeviceName is replaced with the name
            // of the source's first monitor device. The mode methods later cut that name back at
            // \Monitor.
            var deviceName = monitorInfoEx.DeviceName;
            if (WinApi.EnumDisplayDevices(monitorInfoEx.DeviceName, 0, ref displayDevice, 1))
            {
                monitorInfoEx.DeviceName = displayDevice.DeviceName;
            }
            // Writes the shared physicalMonitorsCount field, which decides the branch below; the
            // return value is not checked.
            WinApi.GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, ref physicalMonitorsCount);
            logger.WriteLog(EventLevel.Informational, $"physicalMonitorsCount ={physicalMonitorsCount}");
            // More than one physical monitor behind one HMONITOR is the duplicate case. Every
            // monitor device on the saved source name gets its own entry with this HMONITOR,
            // except those whose uid cannot be parsed.
            if (this.physicalMonitorsCount > 1)
            {
                for (uint id = 0; WinApi.EnumDisplayDevices(deviceName, id, ref displayDevice, 1); id++)
                {
                    var duplicateMonitorInfoEx = monitorInfoEx;
                    duplicateMonitorInfoEx.DeviceName = displayDevice.DeviceName;
                    var monitorid = GetUidFromDeviceId(displayDevice.DeviceID);
                    logger.WriteLog(EventLevel.Informational, "Duplicate mode #Adding to monitorInfos - " + displayDevice.DeviceName + " UID:" + monitorid);
                    if (!string.IsNullOrEmpty(monitorid))
                    {
                        monitorInfos.Add(new MonitorInfoWithHandle(hMonitor, duplicateMonitorInfoEx, displayDevice.DeviceString, monitorid));

                    }
                }
            }
            else
            {
                // Counts devices whose StateFlags equal exactly AttachedToDesktop combined with
                // MultiDriver; a device with any other bit set does not count. When every device
                // matches, this source's first monitor is added unless its device name is already
                // in monitorInfos.
                var count = 0;
                foreach (var item in listIdCollections.Keys)
                {
                    if (listIdCollections[item].StateFlags == (DisplayDeviceStateFlags.AttachedToDesktop
                                                               | DisplayDeviceStateFlags.MultiDriver))
                    {
                        count += 1;
                    }
                }
                logger.WriteLog(EventLevel.Informational, $"equalcount ={count} - DisplayIDs.Count = {listIdCollections.Count}");
                if (count == listIdCollections.Count)
                {
                    if (!CheckMonitorInfos(displayDevice.DeviceName))
                    {
                        monitorInfoEx.DeviceName = displayDevice.DeviceName;
                        var monitorid = GetUidFromDeviceId(displayDevice.DeviceID);
                        logger.WriteLog(EventLevel.Informational, "1st caseExtented_ShowOnly1_2#Adding to monitorInfos - Name :" + monitorInfoEx.DeviceName + " UID:" + monitorid);
                        if (!string.IsNullOrEmpty(monitorid))
                        {
                            monitorInfos.Add(new MonitorInfoWithHandle(hMonitor, monitorInfoEx, displayDevice.DeviceString, monitorid));
                        }
                    }
                }
                else
                {
                    // Otherwise the first matching device not yet listed decides the outcome. If
                    // it is this source's monitor, that monitor is added. If not, it is added
                    // under this HMONITOR only in the External topology, with its own name and uid
                    // but this source's DeviceString. In other topologies the search moves on to
                    // the next device. Either addition ends the search, and so does a uid that
                    // cannot be parsed.
                    foreach (var item in listIdCollections.Keys)
                    {
                        if (listIdCollections[item].StateFlags != (DisplayDeviceStateFlags.AttachedToDesktop
                                                                   | DisplayDeviceStateFlags.MultiDriver)) continue;
                        if (CheckMonitorInfos(listIdCollections[item].DeviceName)) continue;
                        if (listIdCollections[item].DeviceName == displayDevice.DeviceName)
                        {
                            monitorInfoEx.DeviceName = displayDevice.DeviceName;
                            var monitorid = GetUidFromDeviceId(displayDevice.DeviceID);
                            if (string.IsNullOrEmpty(monitorid)) break;
                            monitorInfos.Add(new MonitorInfoWithHandle(hMonitor, monitorInfoEx, displayDevice.DeviceString, monitorid));
                            break;
                        }
                        if (displayMode != DisplayConfigTopologyId.External) continue;
                        monitorInfoEx.DeviceName = listIdCollections[item].DeviceName;
                        var externalMonitorId = GetUidFromDeviceId(item);
                        logger.WriteLog(EventLevel.Informational, "currentDisplayMode = External (show only2) ###Adding to monitorInfos - Name :" + monitorInfoEx.DeviceName + " UID:" + externalMonitorId);
                        if (string.IsNullOrEmpty(externalMonitorId)) break;
                        monitorInfos.Add(new MonitorInfoWithHandle(hMonitor, monitorInfoEx, displayDevice.DeviceString, externalMonitorId));
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        ///     A method to get uid from device id.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>A device uid as string.</returns>
        private string GetUidFromDeviceId(string deviceId)
        {
            // Parses like FillUidResolutionCollection: for P#Q#a&b&c&d#R the result is d. Returns
            // empty when the ID lacks '#' or '&'. An ID with fewer than three #-parts, or fewer
            // than four &-parts in the third, throws IndexOutOfRangeException.
            if (deviceId.Contains("#") && deviceId.Contains("&"))
            {
                return deviceId.Split('#')[2].Split('&')[3];
            }

            return string.Empty;
        }

        /// <summary>
        ///     A Method to check for duplicate entries.
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        /// <returns>true if exists.</returns>
        private bool CheckMonitorInfos(string deviceName)
        {
            // Case-sensitive ordinal match on the stored device names, used to stop one device
            // name from being added by several callbacks.
            var returnValue = false;
            if (monitorInfos.Any(monitorInfoWithHandle => monitorInfoWithHandle.MonitorInfo.DeviceName.Equals(deviceName)))
            {
                this.logger.WriteLog(EventLevel.Informational, $"{deviceName} already exists.");
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        ///     A method to get GetVideoOutputTechnology
        /// </summary>
        /// <returns>A dictionary loaded with display uids and Video Output Technology type.</returns>
        private Dictionary<string, uint> GetVideoOutputTechnology()
        {
            // Waits three seconds, then queries WmiMonitorConnectionParams in root\WMI. Each
            // InstanceName is split at '&', its fourth part taken and cut at the first '_'. For
            // P\Q\a&b&c&d_0 the key is d, the same token GetUidFromDeviceId takes from a device
            // interface ID, so keys can match model Uids. Entries with internal output technology
            // or value 11 are skipped, and the first value per key is kept. An exception, such as
            // an instance with fewer than four &-parts, ends the scan with the keys gathered so
            // far.
            var displays = new Dictionary<string, uint>();
            Thread.Sleep(3000);
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    @"root\WMI",
                    "SELECT InstanceName, VideoOutputTechnology FROM WmiMonitorConnectionParams");

                using var results = searcher.Get();
                foreach (var queryObj in results)
                {
                    string[] instanceParts = null;
                    var instance = queryObj.Properties["InstanceName"].Value.ToString();
                    var video = Convert.ToUInt32(queryObj.Properties["VideoOutputTechnology"].Value);
                    if (string.IsNullOrEmpty(instance) || string.IsNullOrEmpty(video.ToString()) || video == (uint)DisplayconfigVideoOutputTechnology.DisplayconfigOutputTechnologyInternal || video == 11)
                    {
                        continue;
                    }
                    if (instance.Contains("&"))
                    {
                        instanceParts = instance.Split('&');
                    }

                    if (instanceParts == null) continue;
                    var uid = instanceParts[3];
                    if (uid.Contains('_'))
                    {
                        uid = uid.Split('_')[0];
                    }
                    if (!displays.ContainsKey(uid))
                    {
                        displays.Add(uid, video);
                        this.logger.WriteLog(EventLevel.Informational, string.Format("Filling UID-Video collection{0} : {1}", uid, video));
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }

            return displays;
        }
        /// <summary>
        ///     Fills the current resolution, frequency and orientation of each monitor.
        /// </summary>
        /// <param name="monitorModelSet">The monitor models to fill.</param>
        public void GetCurrentScaleAndLayout(ref List<MonitorModel> monitorModelSet)
        {
            try
            {
                // DeviceName is cut at \Monitor so EnumDisplaySettings receives the source name;
                // EnumCurrentSettings (-1) asks for the active mode. A model whose query fails is
                // skipped, and a null DeviceName throws and stops the remaining models.
                // CurrrentResolution uses an uppercase X ("1920 X 1080") while MaximumResolution
                // uses a lowercase x, so the two strings never compare equal, even for the same
                // mode.
                foreach (var monitorModel in monitorModelSet)
                {
                    var deviceName = monitorModel.DeviceName;
                    var findIndex = deviceName.IndexOf(@"\Monitor", StringComparison.Ordinal);

                    if (findIndex != -1)
                    {
                        deviceName = deviceName.Substring(0, findIndex);
                    }
                    var devMode = new DevMode();
                    if (WinApi.EnumDisplaySettings(deviceName, EnumCurrentSettings, ref devMode) == 0) continue;
                    monitorModel.CurrrentResolution = $"{devMode.dmPelsWidth} X {devMode.dmPelsHeight}";
                    monitorModel.CurrentFrequency = devMode.dmDisplayFrequency;
                    monitorModel.DisplayOrientation = (DisplayOrientation)devMode.dmDisplayOrientation;
                }

            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }
        /// <summary>
        ///     Fills the maximum resolution and frequency of each monitor.
        /// </summary>
        /// <param name="monitorModelSet">The monitor models to fill.</param>
        public void GetMaxOfScaleAndLayout(ref List<MonitorModel> monitorModelSet)
        {
            try
            {
                foreach (var monitorModel in monitorModelSet)
                {
                    string resolutionMax = null;
                    var deviceName = monitorModel.DeviceName;
                    var findIndex = deviceName.IndexOf(@"\Monitor", StringComparison.Ordinal);

                    if (findIndex != -1)
                    {
                        deviceName = deviceName.Substring(0, findIndex);
                    }
                    var devMode = new DevMode();
                    // Walks mode indexes from 0 until EnumDisplaySettings returns 0. A mode counts
                    // if it is at least 800x600 landscape or 600x800 portrait at 10 Hz or more.
                    // Because && binds tighter than ||, the condition has those two alternatives.
                    // Example: 1024x768 at 60 Hz counts; 640x480 fails both.
                    var enumId = 0;
                    var frequencyCollection = new List<int>();
                    // To Get Max Resoluton
                    var resolutionCollection = new List<string>();
                    while (WinApi.EnumDisplaySettings(deviceName, enumId, ref devMode) != 0)
                    {
                        if (devMode.dmPelsWidth >= 800 && devMode.dmPelsHeight >= 600 && devMode.dmDisplayFrequency >= 10
                            || devMode.dmPelsWidth >= 600 && devMode.dmPelsHeight >= 800 && devMode.dmDisplayFrequency >= 10)
                        {
                            var res = $"{devMode.dmPelsWidth} x {devMode.dmPelsHeight}";

                            // To Get Max Frequency
                            if (!frequencyCollection.Contains(devMode.dmDisplayFrequency))
                            {
                                frequencyCollection.Add(devMode.dmDisplayFrequency);
                            }
                            if (!resolutionCollection.Contains(res))
                            {
                                resolutionCollection.Add(res);
                                resolutionMax = res;
                            }
                        }
                        enumId++;
                    }
                    // MaximumFrequency is the largest counted frequency, or 0 when none counted,
                    // because DefaultIfEmpty supplies 0. MaximumResolution is the last new
                    // resolution string met in enumeration order, not a numeric maximum. Modes
                    // 1920x1080 then 1280x720 give "1280 x 720", and the value stays null when no
                    // mode counts.
                    monitorModel.MaximumFrequency = frequencyCollection.DefaultIfEmpty().Max();
                    monitorModel.MaximumResolution = resolutionMax;
                }
            }

            catch (Exception e)
            {
                logger.LogException(e);
            }
        }

    }
}
