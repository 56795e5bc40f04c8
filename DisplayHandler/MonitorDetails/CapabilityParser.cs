namespace IXVEVO.Displays.DisplayHandler.MonitorDetails
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Tracing;
    using System.Globalization;
    using System.Text;
    using Interop;
    using Log;
    using Model;

    /// <summary>
    ///     Reads the MCCS capability string of a monitor over DDC/CI and parses it.
    /// </summary>
    public class CapabilityParser
    {
        private readonly ILogger logger;

        public CapabilityParser(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        ///     Reads the capability string of a physical monitor.
        /// </summary>
        /// <returns>The capability string, null when it can not be read.</returns>
        public string GetMonitorCapabilities(IntPtr monitorHandle)
        {
            // The length sizes the buffer below. Either failure returns null, and
            // GetEdidCapability then retries.
            if (!WinApi.GetCapabilitiesStringLength(monitorHandle, out uint length))
            {
                logger.WriteLog(EventLevel.Error, "CapabilityParser::GetMonitorCapabilities - GetCapabilitiesStringLength failed");
                return null;
            }

            var capabilities = new StringBuilder((int)length);
            if (!WinApi.CapabilitiesRequestAndCapabilitiesReply(monitorHandle, capabilities, length))
            {
                logger.WriteLog(EventLevel.Error, "CapabilityParser::GetMonitorCapabilities - CapabilitiesRequestAndCapabilitiesReply failed");
                return null;
            }

            return capabilities.ToString();
        }

        /// <summary>
        ///     Takes from the capability string whether the monitor is legacy (MCCS version below 3)
        ///     and whether it has power management (VCP D6, power mode).
        /// </summary>
        public void ParseCapability(MonitorModel monitorModel)
        {
            // CapabilityString must not be null; GetEdidCapability calls this only after a
            // non-empty read.
            var capability = monitorModel.CapabilityString;
            var versionStart = capability.IndexOf("mccs_ver(", StringComparison.OrdinalIgnoreCase);
            // 9 is the length of "mccs_ver(". Example: "...mccs_ver(2.2)..." gives "2.2".
            var version = versionStart == -1 ? string.Empty : capability.Substring(versionStart + 9).Split(')')[0];
            // Invariant culture lets "2.2" parse on any locale. A missing or unparsable version
            // counts as legacy, as does anything below 3, e.g. 2.2.
            monitorModel.IsLegacy = !double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out double mccsVersion) || mccsVersion < 3;
            monitorModel.PowerManagement = GetVcpCodes(capability).Contains("D6");
            logger.WriteLog(EventLevel.Informational, $"{monitorModel.Uid} MCCS version: {version} IsLegacy: {monitorModel.IsLegacy} PowerManagement: {monitorModel.PowerManagement}");
        }

        /// <summary>
        ///     Gets the VCP codes listed in vcp(...), without their values in brackets.
        /// </summary>
        private static List<string> GetVcpCodes(string capability)
        {
            var codes = new List<string>();
            var start = capability.IndexOf("vcp(", StringComparison.OrdinalIgnoreCase);
            if (start == -1)
            {
                return codes;
            }

            var depth = 0;
            var code = new StringBuilder();
            // The scan starts after "vcp(". The parenthesis that closes vcp( brings depth to -1
            // and ends the loop.
            for (var index = start + 4; index < capability.Length && depth >= 0; index++)
            {
                var character = capability[index];
                if (character == '(')
                {
                    depth++;
                }
                else if (character == ')')
                {
                    depth--;
                }
                else if (depth == 0 && Uri.IsHexDigit(character))
                {
                    // Only depth 0 holds codes, so the values in brackets are skipped. Hex digits
                    // are upper-cased so "d6" matches "D6", and they are paired in order
                    // regardless of spaces. Example: vcp(10 14(05 08) d6(01 04)) gives 10, 14, D6.
                    code.Append(char.ToUpperInvariant(character));
                    if (code.Length == 2)
                    {
                        codes.Add(code.ToString());
                        code.Clear();
                    }
                }
            }

            return codes;
        }
    }
}
