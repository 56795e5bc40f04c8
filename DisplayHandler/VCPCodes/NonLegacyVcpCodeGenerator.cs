/*
 * Serves newer monitors by overriding both lookups of LegacyVcpCodeGenerator. Commands the two
 * families share go to the base methods, while viewing modes get their own command and a much
 * larger table of names. Commands outside these sets keep the defaults, so a legacy-only command
 * such as SelectColorPreset gets command byte 0 and its readings map to Default.
 */
using IXVEVO.Displays.DisplayHandler.Enumerator;

namespace IXVEVO.Displays.DisplayHandler.VCPCodes
{
    /// <summary>
    /// Class
    /// </summary>
    public class NonLegacyVcpCodeGenerator : LegacyVcpCodeGenerator
    {
        /// <summary>
        /// Get VcpCode
        /// </summary>
        /// <param name="vcpCommand"></param>
        /// <param name="isSubcodeArchitect"></param>
        /// <param name="featureType"></param>
        /// <param name="vcpCommandByte"></param>
        /// <param name="subCodeByte"></param>
        /// <param name="vcpCodeType"></param>
        public override void GetHexValueOfCommandID(CommandID vcpCommand, out bool isSubcodeArchitect, out FeatureType featureType, out byte vcpCommandByte, out byte subCodeByte, out VcpCodeType vcpCodeType)
        {
            // Assigned up front because a command matching no case leaves the method with no other
            // assignment. For delegated commands the base call overwrites all of them.
            vcpCommandByte = 0x0;
            isSubcodeArchitect = false;
            subCodeByte = 0x0;
            featureType = FeatureType.NonContinuous;
            vcpCodeType = VcpCodeType.ReadWrite;

            switch (vcpCommand)
            {
                // These five commands use exactly the legacy parameters. The explicit base call
                // runs the parent implementation and does not re-enter this override.
                case CommandID.Brightness:
                case CommandID.BacklightHours:
                case CommandID.InputSource:
                case CommandID.PowerUsage:
                case CommandID.PowerConceptionPointer:
                    base.GetHexValueOfCommandID(vcpCommand, out isSubcodeArchitect, out featureType, out vcpCommandByte, out subCodeByte, out vcpCodeType);
                    break;
                case CommandID.NonLegacyViewingModes:
                    // Same command byte as legacy ViewingModes, but with isSubcodeArchitect set,
                    // so the reader requests it in sub-code form with the sub-code byte 0 left
                    // from the defaults.
                    vcpCommandByte = 0xDC;
                    isSubcodeArchitect = true;
                    featureType = FeatureType.NonContinuous;
                    break;
            }
        }

        /// <summary>
        /// Get subcode value
        /// </summary>
        /// <param name="subVcpCommandByte"></param>
        /// <param name="commandID"></param>
        public override SubVcpFunction GetSubVcpFunctionOfByte(int subVcpCommandByte, CommandID commandID)
        {
            // Only InputSource and NonLegacyViewingModes are translated. Any other command,
            // including legacy ViewingModes or ColorGamut, returns Default whatever the byte.
            SubVcpFunction subVcpFunction = SubVcpFunction.Default;
            switch (commandID)
            {
                case CommandID.InputSource:
                    // Input source codes are the same in both families, so the legacy table is
                    // reused.
                    subVcpFunction = base.GetSubVcpFunctionOfByte(subVcpCommandByte, commandID);
                    break;
                case CommandID.NonLegacyViewingModes:
                    // Codes run contiguously from 0x00 to 0x22. The ranges 0x23 to 0x29, 0x2C to
                    // 0x2F and 0x32 to 0x4F give Default, as does anything above 0x5F.
                    switch (subVcpCommandByte)
                    {
                        case 0x00: subVcpFunction = SubVcpFunction.FullNative; break;
                        case 0x01: subVcpFunction = SubVcpFunction.sRGBD65; break;
                        case 0x02: subVcpFunction = SubVcpFunction.BT709; break;
                        case 0x03: subVcpFunction = SubVcpFunction.AdobeRGBD65; break;
                        case 0x04: subVcpFunction = SubVcpFunction.BT601; break;
                        case 0x05: subVcpFunction = SubVcpFunction.P3D65; break;
                        case 0x06: subVcpFunction = SubVcpFunction.BT2020; break;
                        case 0x07: subVcpFunction = SubVcpFunction.EPD; break;
                        case 0x08: subVcpFunction = SubVcpFunction.sRGBD50; break;
                        case 0x09: subVcpFunction = SubVcpFunction.AdobeRGBD50; break;
                        case 0x0A: subVcpFunction = SubVcpFunction.DICOM; break;
                        case 0x0B: subVcpFunction = SubVcpFunction.SDRCustom1; break;
                        case 0x0C: subVcpFunction = SubVcpFunction.SDRCustom2; break;
                        case 0x0D: subVcpFunction = SubVcpFunction.SDRCustom3; break;
                        case 0x0E: subVcpFunction = SubVcpFunction.SDRCustom4; break;
                        case 0x0F: subVcpFunction = SubVcpFunction.SDRCustom5; break;
                        case 0x10: subVcpFunction = SubVcpFunction.SDRLowBlueLight; break;
                        // Reading uses the same enum member as legacy color preset 0x0E, so both
                        // families store the same text for it.
                        case 0x11: subVcpFunction = SubVcpFunction.Reading; break;
                        case 0x12: subVcpFunction = SubVcpFunction.Night; break;
                        case 0x13: subVcpFunction = SubVcpFunction.Warm; break;
                        case 0x14: subVcpFunction = SubVcpFunction.Cool; break;
                        case 0x15: subVcpFunction = SubVcpFunction.Neutral; break;
                        case 0x16: subVcpFunction = SubVcpFunction.Standard; break;
                        case 0x17: subVcpFunction = SubVcpFunction.Gaming; break;
                        case 0x18: subVcpFunction = SubVcpFunction.Vivid; break;
                        case 0x19: subVcpFunction = SubVcpFunction.Movie; break;
                        case 0x1A: subVcpFunction = SubVcpFunction.Cinema; break;
                        case 0x1B: subVcpFunction = SubVcpFunction.Multimedia; break;
                        case 0x1C: subVcpFunction = SubVcpFunction.Photo; break;
                        case 0x1D: subVcpFunction = SubVcpFunction.HPEnhance; break;
                        case 0x1E: subVcpFunction = SubVcpFunction.CustomRGB; break;
                        case 0x1F: subVcpFunction = SubVcpFunction.DesignforwebsRGBD65; break;
                        case 0x20: subVcpFunction = SubVcpFunction.DesignforprintsRGBD50; break;
                        case 0x21: subVcpFunction = SubVcpFunction.PhotographyP3D65; break;
                        case 0x22: subVcpFunction = SubVcpFunction.HDvideoBT709; break;
                        // Mixed-case literals such as 0x2b, 0x5d and 0x5f are ordinary values 43,
                        // 93 and 95; repeating one of them in another case is a duplicate label
                        // and will not compile.
                        case 0x2A: subVcpFunction = SubVcpFunction.RetroGamingMode; break;
                        case 0x2b: subVcpFunction = SubVcpFunction.ColorMatch; break;
                        case 0x30: subVcpFunction = SubVcpFunction.PQHDR10; break;
                        case 0x31: subVcpFunction = SubVcpFunction.HLG; break;
                        // Sixteen calibration slots from 0x50 to 0x5F, so the slot number is the
                        // byte minus 0x4F; for example, 0x5A gives UserCalib11.
                        case 0x50: subVcpFunction = SubVcpFunction.UserCalib1; break;
                        case 0x51: subVcpFunction = SubVcpFunction.UserCalib2; break;
                        case 0x52: subVcpFunction = SubVcpFunction.UserCalib3; break;
                        case 0x53: subVcpFunction = SubVcpFunction.UserCalib4; break;
                        case 0x54: subVcpFunction = SubVcpFunction.UserCalib5; break;
                        case 0x55: subVcpFunction = SubVcpFunction.UserCalib6; break;
                        case 0x56: subVcpFunction = SubVcpFunction.UserCalib7; break;
                        case 0x57: subVcpFunction = SubVcpFunction.UserCalib8; break;
                        case 0x58: subVcpFunction = SubVcpFunction.UserCalib9; break;
                        case 0x59: subVcpFunction = SubVcpFunction.UserCalib10; break;
                        case 0x5A: subVcpFunction = SubVcpFunction.UserCalib11; break;
                        case 0x5B: subVcpFunction = SubVcpFunction.UserCalib12; break;
                        case 0x5C: subVcpFunction = SubVcpFunction.UserCalib13; break;
                        case 0x5d: subVcpFunction = SubVcpFunction.UserCalib14; break;
                        case 0x5E: subVcpFunction = SubVcpFunction.UserCalib15; break;
                        case 0x5f: subVcpFunction = SubVcpFunction.UserCalib16; break;
                    }

                    break;
            }
            return subVcpFunction;
        }
    }
}
