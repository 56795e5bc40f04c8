namespace IXVEVO.Displays.DisplayHandler.Model
{
    using System;
    using Structures;

    /// <summary>
    ///     A monitor handle with its monitor information, friendly name and uid.
    /// </summary>
    public class MonitorInfoWithHandle
    {
        public MonitorInfoWithHandle(IntPtr monitorHandle, MonitorInfoEx monitorInfo, string useFriendlyName, string uid)
        {
            MonitorHandle = monitorHandle;
            MonitorInfo = monitorInfo;
            UseFriendlyName = useFriendlyName;
            Uid = uid;
        }

        public IntPtr MonitorHandle { get; }

        public MonitorInfoEx MonitorInfo { get; }

        public string UseFriendlyName { get; }

        public string Uid { get; }
    }
}
