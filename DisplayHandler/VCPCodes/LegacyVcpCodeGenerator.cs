/*
 * Translates the program's CommandID values into the raw parameters of a monitor-control request,
 * and turns a returned number back into a named SubVcpFunction for legacy monitors.
 * GetHexValueOfCommandID supplies the command byte, whether the value is continuous or an
 * enumerated choice, whether it is read-only and whether a sub-code form is used. Callers read or
 * write the feature with those parameters. For non-continuous features they pass the returned
 * number to GetSubVcpFunctionOfByte. Both methods are virtual so that a derived generator can
 * replace them or delegate per command, and neither keeps state, so one instance can serve any
 * number of monitors.
 */
using IXVEVO.Displays.DisplayHandler.Enumerator;

namespace IXVEVO.Displays.DisplayHandler.VCPCodes
{
    /// <summary>
    /// Class
    /// </summary>
    public class LegacyVcpCodeGenerator : IVcpCodeGenerator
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
        public virtual void GetHexValueOfCommandID(CommandID vcpCommand, out bool isSubcodeArchitect, out FeatureType featureType, out byte vcpCommandByte, out byte subCodeByte, out VcpCodeType vcpCodeType)
        {
            // Every out value is set before the switch, so a CommandID with no case here, such as
            // NonLegacyViewingModes, comes back as command byte 0, non-continuous, read-write and
            // without sub-code. BacklightHours is the only entry marked read-only. Brightness,
            // BacklightHours and PowerUsage are the only continuous ones, so only their readings
            // are kept as plain integers.
            vcpCommandByte = 0x0;
            isSubcodeArchitect = false;
            subCodeByte = 0x0;
            featureType = FeatureType.NonContinuous;
            vcpCodeType = VcpCodeType.ReadWrite;

            switch (vcpCommand)
            {
                // Brightness takes its byte from the VcpControlCode enum instead of a literal.
                // Being continuous, its reading reaches the caller as an integer.
                case CommandID.Brightness:
                    vcpCommandByte = (byte)VcpControlCode.BrightnessControl;
                    featureType = FeatureType.Continuous;
                    break;
                case CommandID.BacklightHours:
                    vcpCommandByte = 0xC0;
                    featureType = FeatureType.Continuous;
                    vcpCodeType = VcpCodeType.ReadOnly;
                    break;
                case CommandID.InputSource:
                    // InputSource, SelectColorPreset, ViewingModes and ColorGamut are
                    // non-continuous: the number the monitor returns is a choice code that
                    // GetSubVcpFunctionOfByte turns into a name.
                    vcpCommandByte = 0x60;
                    featureType = FeatureType.NonContinuous;
                    break;
                case CommandID.SelectColorPreset:
                    vcpCommandByte = 0x14;
                    featureType = FeatureType.NonContinuous;
                    break;
                case CommandID.ViewingModes:
                    // Legacy viewing modes are read as a plain value without sub-code. The derived
                    // generator reuses this byte in sub-code form for NonLegacyViewingModes.
                    vcpCommandByte = 0xDC;
                    featureType = FeatureType.NonContinuous;
                    break;
                case CommandID.ColorGamut:
                    vcpCommandByte = 0xE5;
                    featureType = FeatureType.NonContinuous;
                    break;
                // Continuous because the power-curve code splits this integer reading by its
                // hexadecimal digits into whole watts and a fraction.
                case CommandID.PowerUsage:
                    vcpCommandByte = 0xF0;
                    featureType = FeatureType.Continuous;
                    break;
                // This feature is written, not read: the power-curve code sets it to a point
                // number from 1 to 5 before reading PowerUsage, so its result is never mapped to a
                // name.
                case CommandID.PowerConceptionPointer:
                    vcpCommandByte = 0xEF;
                    featureType = FeatureType.NonContinuous;
                    break;
            }
        }

        /// <summary>
        /// Get subcode value
        /// </summary>
        /// <param name="subVcpCommandByte"></param>
        /// <param name="commandID"></param>
        public virtual SubVcpFunction GetSubVcpFunctionOfByte(int subVcpCommandByte, CommandID commandID)
        {
            // Default is returned for any command without a table below and for any byte a table
            // does not list, so every input yields a name instead of an error. For example,
            // InputSource with byte 0x15 yields Default.
            SubVcpFunction subVcpFunction = SubVcpFunction.Default;
            // The table is chosen by command because the same byte means different things per
            // feature: 0x01 is InputSelectAVone for InputSource but ScpsRGB for SelectColorPreset.
            switch (commandID)
            {
                case CommandID.InputSource:
                    // Input sources run without gaps from 0x01 to 0x14; 0x00 and anything above
                    // 0x14 fall back to Default.
                    switch (subVcpCommandByte)
                    {
                        case 0x01:
                            subVcpFunction = SubVcpFunction.InputSelectAVone;
                            break;
                        case 0x02:
                            subVcpFunction = SubVcpFunction.InputSelectAVTwo;
                            break;
                        case 0x03:
                            subVcpFunction = SubVcpFunction.InputSelectDVIOne;
                            break;
                        case 0x04:
                            subVcpFunction = SubVcpFunction.InputSelectDVITwo;
                            break;
                        case 0x05:
                            subVcpFunction = SubVcpFunction.InputSelectCompositeVideoOne;
                            break;
                        case 0x06:
                            subVcpFunction = SubVcpFunction.InputSelectCompositeVideoTwo;
                            break;
                        case 0x07:
                            subVcpFunction = SubVcpFunction.InputSelectSVideoOne;
                            break;
                        case 0x08:
                            subVcpFunction = SubVcpFunction.InputSelectSVideoTwo;
                            break;
                        case 0x09:
                            subVcpFunction = SubVcpFunction.InputSelectTunerOne;
                            break;
                        case 0x0A:
                            subVcpFunction = SubVcpFunction.InputSelectTunerTwo;
                            break;
                        case 0x0B:
                            subVcpFunction = SubVcpFunction.InputSelectTunerThree;
                            break;
                        case 0x0C:
                            subVcpFunction = SubVcpFunction.InputSelectComponentVideoOne;
                            break;
                        case 0x0D:
                            subVcpFunction = SubVcpFunction.InputSelectComponentVideoTwo;
                            break;
                        case 0x0E:
                            subVcpFunction = SubVcpFunction.InputSelectComponentVideoThree;
                            break;
                        case 0x0F:
                            subVcpFunction = SubVcpFunction.InputSelectDisplayPortOne;
                            break;
                        case 0x10:
                            subVcpFunction = SubVcpFunction.InputSelectDisplayPortTwo;
                            break;
                        case 0x11:
                            subVcpFunction = SubVcpFunction.InputSelectHDMIOne;
                            break;
                        case 0x12:
                            subVcpFunction = SubVcpFunction.InputSelectHDMITwo;
                            break;
                        case 0x13:
                            subVcpFunction = SubVcpFunction.InputSelectUSBC1;
                            break;
                        case 0x14:
                            subVcpFunction = SubVcpFunction.InputSelectUSBC2;
                            break;
                    }
                    break;
                case CommandID.SelectColorPreset:
                    // Preset numbers skip 0x06, 0x07 and 0x10, so those readings come back as
                    // Default, as does 0x00.
                    switch (subVcpCommandByte)
                    {
                        case 0x01: subVcpFunction = SubVcpFunction.ScpsRGB; break;
                        case 0x02: subVcpFunction = SubVcpFunction.ScpDisplayNative; break;
                        case 0x03: subVcpFunction = SubVcpFunction.ScpFourK; break;
                        case 0x04: subVcpFunction = SubVcpFunction.ScpFiveK; break;
                        case 0x05: subVcpFunction = SubVcpFunction.ScpSixFiveK; break;
                        case 0x08: subVcpFunction = SubVcpFunction.ScpNineThreeK; break;
                        case 0x09: subVcpFunction = SubVcpFunction.ScpTenK; break;
                        case 0x0A: subVcpFunction = SubVcpFunction.ScpElevenFiveK; break;
                        case 0x0B: subVcpFunction = SubVcpFunction.ScpFirstUser; break;
                        case 0x0C: subVcpFunction = SubVcpFunction.ScpSecondUser; break;
                        case 0x0D: subVcpFunction = SubVcpFunction.ScpThirdUser; break;
                        case 0x0E: subVcpFunction = SubVcpFunction.Reading; break;
                        case 0x0F: subVcpFunction = SubVcpFunction.TrNight; break;
                        case 0x11: subVcpFunction = SubVcpFunction.TrDicom; break;
                        case 0x12: subVcpFunction = SubVcpFunction.TrDicom0; break;
                        case 0x13: subVcpFunction = SubVcpFunction.TrDicom2; break;
                    }
                    break;
                case CommandID.ViewingModes:
                    // Viewing modes start at 0x00 and skip 0x01, which maps to Default along with
                    // anything past 0x0E.
                    switch (subVcpCommandByte)
                    {
                        case 0x00: subVcpFunction = SubVcpFunction.Text; break;
                        case 0x02: subVcpFunction = SubVcpFunction.Custom; break;
                        case 0x03: subVcpFunction = SubVcpFunction.MovieorCinema; break;
                        case 0x04: subVcpFunction = SubVcpFunction.LegacyPhoto; break;
                        case 0x05: subVcpFunction = SubVcpFunction.LegacyGaming; break;
                        case 0x06: subVcpFunction = SubVcpFunction.LegacyHPEnhancePlus; break;
                        case 0x07: subVcpFunction = SubVcpFunction.LegacyLowBlueLight; break;
                        case 0x08: subVcpFunction = SubVcpFunction.LegacyReading; break;
                        case 0x09: subVcpFunction = SubVcpFunction.LegacyNight; break;
                        case 0x0A: subVcpFunction = SubVcpFunction.LegacyTechnicolor; break;
                        case 0x0B: subVcpFunction = SubVcpFunction.LegacyMultimedia; break;
                        case 0x0C: subVcpFunction = SubVcpFunction.LegacyWarm; break;
                        case 0x0D: subVcpFunction = SubVcpFunction.LegcyNeutralorStandard; break;
                        case 0x0E: subVcpFunction = SubVcpFunction.LegcyCool; break;
                    }
                    break;
                case CommandID.ColorGamut:
                    // Gamut numbers run from 0x00 to 0x0C, then jump to 0x0E; 0x0D and anything
                    // higher give Default.
                    switch (subVcpCommandByte)
                    {
                        case 0x00: subVcpFunction = SubVcpFunction.Full; break;
                        case 0x01: subVcpFunction = SubVcpFunction.sRGB; break;
                        case 0x02: subVcpFunction = SubVcpFunction.Rec709BT709; break;
                        case 0x03: subVcpFunction = SubVcpFunction.AdobeRGB; break;
                        case 0x04: subVcpFunction = SubVcpFunction.Rec601; break;
                        case 0x05: subVcpFunction = SubVcpFunction.DCIP3; break;
                        case 0x06: subVcpFunction = SubVcpFunction.Custom1; break;
                        case 0x07: subVcpFunction = SubVcpFunction.Custom2; break;
                        case 0x08: subVcpFunction = SubVcpFunction.Custom3; break;
                        case 0x09: subVcpFunction = SubVcpFunction.Custom4; break;
                        case 0x0A: subVcpFunction = SubVcpFunction.Custom5; break;
                        case 0x0B: subVcpFunction = SubVcpFunction.Custom6; break;
                        case 0x0C: subVcpFunction = SubVcpFunction.Custom7; break;
                        case 0x0E: subVcpFunction = SubVcpFunction.DCIM; break;
                    }
                    break;
            }
            // The caller stores this result as its enum name via ToString, so renaming a
            // SubVcpFunction member changes the text kept for a monitor.
            return subVcpFunction;
        }
    }
}
