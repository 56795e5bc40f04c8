namespace IXVEVO.Displays.DisplayHandler.Interop
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using Enumerator;
    using Structures;

    /// <summary>
    ///     Callback of EnumDisplayMonitors.
    /// </summary>
    public delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData);

    /// <summary>
    ///     The user32, dxva2 and kernel32 functions of the display handler.
    /// </summary>
    public static class WinApi
    {
        /// <summary>
        /// cb of lpDisplayDevice must hold the struct size before each call. dwFlags 1
        /// (EDD_GET_DEVICE_INTERFACE_NAME) puts the device interface path in DeviceID, and the uid
        /// is parsed from that path.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DisplayDevice lpDisplayDevice, uint dwFlags);

        /// <summary>
        /// Calls lpfnEnum once per monitor before returning. The callback returns false to stop the
        /// enumeration.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfoEx lpmi);

        /// <summary>
        /// Returns nonzero on success. modeNum -1 reads the current mode; 0 and up walk the mode
        /// list.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DevMode devMode);

        [DllImport("user32.dll")]
        public static extern int GetDisplayConfigBufferSizes(QueryDeviceConfigFlags flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        /// <summary>
        /// A topology id is reported only with QdcDatabaseCurrent. With other flags, use the IntPtr
        /// overload and pass IntPtr.Zero.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int QueryDisplayConfig(QueryDeviceConfigFlags flags, ref uint numPathArrayElements, [Out] DisplayConfigPathInfo[] pathInfoArray, ref uint numModeInfoArrayElements, [Out] DisplayConfigModeInfo[] modeInfoArray, out DisplayConfigTopologyId currentTopologyId);

        [DllImport("user32.dll")]
        public static extern int QueryDisplayConfig(QueryDeviceConfigFlags flags, ref uint numPathArrayElements, [Out] DisplayConfigPathInfo[] pathInfoArray, ref uint numModeInfoArrayElements, [Out] DisplayConfigModeInfo[] modeInfoArray, IntPtr currentTopologyId);

        [DllImport("user32.dll")]
        public static extern int DisplayConfigGetDeviceInfo(ref DisplayconfigSourceDeviceName deviceName);

        [DllImport("user32.dll")]
        public static extern int DisplayConfigGetDeviceInfo(ref DisplayconfigTargetDeviceName deviceName);

        /// <summary>
        /// SetLastError = true keeps the failure code for Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, ref uint pdwNumberOfPhysicalMonitors);

        /// <summary>
        /// dwPhysicalMonitorArraySize must equal the count from
        /// GetNumberOfPhysicalMonitorsFromHMONITOR.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool GetPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, uint dwPhysicalMonitorArraySize, [Out] PhysicalMonitor[] pPhysicalMonitorArray);

        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool GetVCPFeatureAndVCPFeatureReply(IntPtr hMonitor, byte bVcpCode, IntPtr pvct, out uint pdwCurrentValue, out uint pdwMaximumValue);

        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool SetVCPFeature(IntPtr hMonitor, byte bVcpCode, uint dwNewValue);

        /// <summary>
        /// The length counts the terminating null character. The StringBuilder passed to
        /// CapabilitiesRequestAndCapabilitiesReply needs at least that capacity.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool GetCapabilitiesStringLength(IntPtr hMonitor, out uint pdwCapabilitiesStringLengthInCharacters);

        [DllImport("dxva2.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CapabilitiesRequestAndCapabilitiesReply(IntPtr hMonitor, StringBuilder pszASCIICapabilitiesString, uint dwCapabilitiesStringLengthInCharacters);

        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();
    }
}
