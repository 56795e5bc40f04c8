namespace IXVEVO.Displays.DisplayHandler.Enumerator
{
    using System;

    /// <summary>
    ///     DISPLAYCONFIG_TOPOLOGY_ID.
    /// </summary>
    public enum DisplayConfigTopologyId : uint
    {
        /// <summary>
        /// Zero is not a Win32 topology. DisplayEnumerator keeps it when the topology cannot be
        /// read.
        /// </summary>
        Zero = 0x0,
        Internal = 0x1,
        Clone = 0x2,
        Extend = 0x4,
        External = 0x8
    }

    /// <summary>
    ///     QueryDisplayConfig flags.
    /// </summary>
    [Flags]
    public enum QueryDeviceConfigFlags : uint
    {
        QdcAllPaths = 0x1,
        QdcOnlyActivePaths = 0x2,
        /// <summary>
        /// QueryDisplayConfig reports a topology id only with this flag.
        /// </summary>
        QdcDatabaseCurrent = 0x4
    }

    /// <summary>
    ///     Win32 error codes.
    /// </summary>
    public enum WinErrors
    {
        ErrorSuccess = 0
    }

    /// <summary>
    ///     DISPLAYCONFIG_DEVICE_INFO_TYPE.
    /// </summary>
    public enum DisplayconfigDeviceInfoType : uint
    {
        DisplayconfigDeviceInfoGetSourceName = 1,
        DisplayconfigDeviceInfoGetTargetName = 2
    }

    /// <summary>
    ///     DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.
    /// </summary>
    public enum DisplayconfigVideoOutputTechnology : uint
    {
        /// <summary>
        /// Connections with this value are left out of the video output list, so internal panels
        /// get no model.
        /// </summary>
        DisplayconfigOutputTechnologyInternal = 0x80000000
    }

    /// <summary>
    ///     DISPLAY_DEVICE state flags.
    /// </summary>
    [Flags]
    public enum DisplayDeviceStateFlags
    {
        /// <summary>
        /// MonitorEnum compares StateFlags for exact equality with AttachedToDesktop | MultiDriver,
        /// so any extra bit excludes a device.
        /// </summary>
        AttachedToDesktop = 0x1,
        MultiDriver = 0x2,
        PrimaryDevice = 0x4
    }
}
