namespace IXVEVO.Displays.DisplayHandler.Structures
{
    using System;
    using System.Runtime.InteropServices;
    using Enumerator;

    /// <summary>
    ///     RECT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    ///     MONITORINFOEX.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MonitorInfoEx
    {
        /// <summary>
        /// Size must hold the byte size of this struct before the struct is passed to
        /// GetMonitorInfo, or Windows rejects the call.
        /// </summary>
        public int Size;
        public Rect Monitor;
        public Rect WorkArea;
        public uint Flags;
        /// <summary>
        /// 32 characters is CCHDEVICENAME. With CharSet.Unicode this is 64 bytes inline, and longer
        /// names are truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
    }

    /// <summary>
    ///     DISPLAY_DEVICE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DisplayDevice
    {
        /// <summary>
        /// cb must hold the byte size of this struct before each EnumDisplayDevices call.
        /// </summary>
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        public DisplayDeviceStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }

    /// <summary>
    ///     DEVMODE (display part).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DevMode
    {
        /// <summary>
        /// Field order and sizes must match the native DEVMODEW exactly, because every later offset
        /// depends on them. dmSize must hold the struct size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        /// <summary>
        /// These four fields are the display arm of the native union that also holds the printer
        /// fields, so they stay in this position.
        /// </summary>
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    /// <summary>
    ///     PHYSICAL_MONITOR.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PhysicalMonitor
    {
        /// <summary>
        /// Windows owns this handle until it is released with DestroyPhysicalMonitor(s).
        /// </summary>
        public IntPtr hPhysicalMonitor;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szPhysicalMonitorDescription;
    }

    /// <summary>
    ///     LUID.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Luid
    {
        /// <summary>
        /// LowPart is unsigned and HighPart is signed, as in the Win32 LUID.
        /// </summary>
        public uint LowPart;
        public int HighPart;
    }

    /// <summary>
    ///     DISPLAYCONFIG_PATH_SOURCE_INFO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DisplayConfigPathSourceInfo
    {
        public Luid adapterId;
        public uint id;
        public uint modeInfoIdx;
        public uint statusFlags;
    }

    /// <summary>
    ///     DISPLAYCONFIG_RATIONAL.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DisplayConfigRational
    {
        public uint numerator;
        public uint denominator;
    }

    /// <summary>
    ///     DISPLAYCONFIG_PATH_TARGET_INFO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DisplayConfigPathTargetInfo
    {
        public Luid adapterId;
        public uint id;
        public uint modeInfoIdx;
        public DisplayconfigVideoOutputTechnology outputTechnology;
        public uint rotation;
        public uint scaling;
        public DisplayConfigRational refreshRate;
        public uint scanLineOrdering;
        /// <summary>
        /// The native type is a 4-byte BOOL, and int keeps that size.
        /// </summary>
        public int targetAvailable;
        public uint statusFlags;
    }

    /// <summary>
    ///     DISPLAYCONFIG_PATH_INFO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DisplayConfigPathInfo
    {
        public DisplayConfigPathSourceInfo sourceInfo;
        public DisplayConfigPathTargetInfo targetInfo;
        public uint flags;
    }

    /// <summary>
    ///     DISPLAYCONFIG_MODE_INFO (the target/source mode union kept as raw bytes).
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 64)]
    public struct DisplayConfigModeInfo
    {
        /// <summary>
        /// Size = 64 keeps the native array stride for QueryDisplayConfig. Only the 16-byte header
        /// is mapped, and the union bytes from offset 16 stay raw.
        /// </summary>
        [FieldOffset(0)]
        public uint infoType;
        [FieldOffset(4)]
        public uint id;
        [FieldOffset(8)]
        public Luid adapterId;
    }

    /// <summary>
    ///     DISPLAYCONFIG_DEVICE_INFO_HEADER.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DisplayconfigDeviceInfoHeader
    {
        public DisplayconfigDeviceInfoType type;
        /// <summary>
        /// size must be the byte size of the whole request struct (for example
        /// DisplayconfigTargetDeviceName), not of this header.
        /// </summary>
        public uint size;
        public Luid adapterId;
        public uint id;
    }

    /// <summary>
    ///     DISPLAYCONFIG_SOURCE_DEVICE_NAME.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DisplayconfigSourceDeviceName
    {
        public DisplayconfigDeviceInfoHeader header;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string viewGdiDeviceName;
    }

    /// <summary>
    ///     DISPLAYCONFIG_TARGET_DEVICE_NAME.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DisplayconfigTargetDeviceName
    {
        public DisplayconfigDeviceInfoHeader header;
        /// <summary>
        /// This is a native bitfield union, kept here as a raw uint.
        /// </summary>
        public uint flags;
        public DisplayconfigVideoOutputTechnology outputTechnology;
        public ushort edidManufactureId;
        public ushort edidProductCodeId;
        public uint connectorInstance;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string monitorFriendlyDeviceName;
        /// <summary>
        /// The device path is limited to 128 characters inline and is truncated beyond that.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string monitorDevicePath;
    }
}
