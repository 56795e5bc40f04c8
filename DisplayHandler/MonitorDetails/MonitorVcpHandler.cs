namespace IXVEVO.Displays.DisplayHandler.MonitorDetails
{
    using System;
    using Interop;

    /// <summary>
    ///     Reads and writes VCP features of a physical monitor over DDC/CI.
    /// </summary>
    public static class MonitorVcpHandler
    {
        /// <summary>
        ///     Reads the current value of a VCP code.
        /// </summary>
        public static bool GetVcpFeature(IntPtr monitorHandle, byte vcpCode, out int value)
        {
            // The maximum value is read but discarded. Value holds the full reply, including any
            // bits above the low byte.
            var result = WinApi.GetVCPFeatureAndVCPFeatureReply(monitorHandle, vcpCode, IntPtr.Zero, out uint currentValue, out uint maximumValue);
            value = (int)currentValue;
            return result;
        }

        /// <summary>
        ///     Reads a VCP code in sub code format: the high byte of the reply names the sub code, the low byte holds its value.
        /// </summary>
        public static bool GetVcpFeature(IntPtr monitorHandle, byte vcpCode, byte subCode, out int value)
        {
            value = 0;
            // Example: a reply of 0x0305 with subCode 3 gives value 5 and true. A reply of 0x0405
            // gives false with value 0. Everything above the low byte must equal subCode, not only
            // the second byte.
            if (!WinApi.GetVCPFeatureAndVCPFeatureReply(monitorHandle, vcpCode, IntPtr.Zero, out uint currentValue, out uint maximumValue) || (currentValue >> 8) != subCode)
            {
                return false;
            }

            value = (int)(currentValue & 0xFF);
            return true;
        }

        /// <summary>
        ///     Writes a VCP code.
        /// </summary>
        public static bool SetVcpFeature(IntPtr monitorHandle, byte vcpCode, int value)
        {
            // The int is cast to uint unchecked, so a negative value is sent as a large unsigned
            // number.
            return WinApi.SetVCPFeature(monitorHandle, vcpCode, (uint)value);
        }
    }
}
