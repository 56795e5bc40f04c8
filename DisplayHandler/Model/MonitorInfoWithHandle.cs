namespace IXVEVO.Displays.DisplayHandler.Model
{
    using System;
    using Structures;

    /// <summary>
    ///     A monitor handle with its monitor information, friendly name and uid.
    /// </summary>
    public class MonitorInfoWithHandle
    {
        public MonitorInfoWithHandle(IntPtr monitorHandle, MonitorInfoEx monitorInfo, string userFriendlyName, string uid)
        {
            MonitorHandle = monitorHandle;
            MonitorInfo = monitorInfo;
            UserFriendlyName = userFriendlyName;
            Uid = uid;
        }

        /// <summary>
        /// This is the HMONITOR, not a physical monitor handle. In clone mode several entries share
        /// it and differ only by device name and uid.
        /// </summary>
        public IntPtr MonitorHandle { get; }

        public MonitorInfoEx MonitorInfo { get; }

        public string UserFriendlyName { get; }

        public string Uid { get; }
    }
}
