/*
 * Reads monitor-control values for each enumerated monitor and stores them in its AdditionalValues
 * dictionary, with the command set chosen by IsLegacy. Each reading gets its parameters from a
 * code generator and its value from MonitorVcpHandler, and enumerated readings are stored as
 * SubVcpFunction names. A power estimate is built by writing each of five curve points to the
 * monitor, reading its wattage, then interpolating by the brightness just read. Brightness and the
 * curve live in fields between calls, so concurrent fills on one instance would share them.
 */
using IXVEVO.Displays.DisplayHandler.Enumerator;
using IXVEVO.Displays.DisplayHandler.Factory;
using IXVEVO.Displays.DisplayHandler.Model;
using IXVEVO.Displays.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Tracing;
using System.Globalization;
using IXVEVO.Displays.DisplayHandler.MonitorDetails;
using IXVEVO.Displays.DisplayHandler.VCPCodes;

namespace IXVEVO.Displays.DisplayHandler
{
    /// <summary>
    /// Vcp code handler class
    /// </summary>
    public class VcpCodeDataHandler
    {
        private readonly ILogger logger;
        public VcpCodeDataHandler(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Brightness of the monitor being processed, set just before GetPowerConceptionValue reads
        /// it; 0 when the read failed.
        /// </summary>
        private int brightnessValue;

        /// <summary>
        /// Fill Vcp to respective monitor
        /// </summary>
        /// <param name="monitorModels"></param>
        public void FillVcpCodeData(ref List<MonitorModel> monitorModels)
        {
            // Each model gets a fresh dictionary, so a second call replaces earlier readings
            // instead of failing on duplicate keys.
            foreach (MonitorModel monitorModel in monitorModels)
            {
                IVcpCodeGenerator vcpCodeGenerator = CreatorFactory.GetVcpCodeGenerator(monitorModel.IsLegacy);
                monitorModel.AdditionalValues = new Dictionary<CommandID, object>();

                monitorModel.AdditionalValues.Add(CommandID.BacklightHours, GetValueFromVcp(monitorModel.MonitorHandle, CommandID.BacklightHours, vcpCodeGenerator));
                monitorModel.AdditionalValues.Add(CommandID.Brightness, GetValueFromVcp(monitorModel.MonitorHandle, CommandID.Brightness, vcpCodeGenerator));
                monitorModel.AdditionalValues.Add(CommandID.InputSource, GetValueFromVcp(monitorModel.MonitorHandle, CommandID.InputSource, vcpCodeGenerator));
                // A failed brightness read stores null, which becomes 0 here. This must run before
                // the power value is added, since that calculation reads the field.
                brightnessValue = monitorModel.AdditionalValues[CommandID.Brightness] as int? ?? 0;
                // Stored as text such as "16 W" or " Data not available ". Computing it writes to
                // the monitor's pointer feature.
                monitorModel.AdditionalValues.Add(CommandID.PowerConceptionValue, GetPowerConceptionValue(monitorModel));

                if (monitorModel.IsLegacy)
                {
                    monitorModel.AdditionalValues.Add(CommandID.SelectColorPreset, GetValueFromVcp(monitorModel.MonitorHandle, CommandID.SelectColorPreset, vcpCodeGenerator));
                    monitorModel.AdditionalValues.Add(CommandID.ViewingModes, GetValueFromVcp(monitorModel.MonitorHandle, CommandID.ViewingModes, vcpCodeGenerator));
                    monitorModel.AdditionalValues.Add(CommandID.ColorGamut, GetValueFromVcp(monitorModel.MonitorHandle, CommandID.ColorGamut, vcpCodeGenerator));
                }
                else
                {
                    monitorModel.AdditionalValues.Add(CommandID.NonLegacyViewingModes, GetValueFromVcp(monitorModel.MonitorHandle, CommandID.NonLegacyViewingModes, vcpCodeGenerator));
                }
            }
        }

        /// <summary>
        /// Get value from VCP code
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="commandID"></param>
        /// <param name="vcpCodeGenerator"></param>
        /// <returns></returns>
        private object GetValueFromVcp(nint handle, CommandID commandID, IVcpCodeGenerator vcpCodeGenerator)
        {
            // Returns an int for continuous features, a SubVcpFunction name for non-continuous
            // ones, and null when the device call fails, which is only logged.
            object value = null;
            vcpCodeGenerator.GetHexValueOfCommandID(commandID, out bool isSubCodeArchitect, out FeatureType featureType, out byte vcpCommandByte, out byte subCodeByte, out VcpCodeType vcpCodeType);

            if (isSubCodeArchitect)
            {
                // Of the two generator classes, only NonLegacyVcpCodeGenerator sets this flag, for
                // NonLegacyViewingModes.
                if (MonitorVcpHandler.GetVcpFeature(handle, vcpCommandByte, subCodeByte, out int subVcpCommandByte))
                {
                    value = subVcpCommandByte;
                }
                else
                {
                    logger.WriteLog(EventLevel.Error, string.Format("VcpCodeDataHandler::GetValueFromVcp - Failed for the Command :{0} in Sub Code format", vcpCommandByte));
                }
            }
            else
            {
                if (MonitorVcpHandler.GetVcpFeature(handle, vcpCommandByte, out int vcpCommandByteValue))
                {
                    value = vcpCommandByteValue;
                }
                else
                {
                    logger.WriteLog(EventLevel.Error, string.Format("VcpCodeDataHandler::GetValueFromVcp - Failed for the Command :{0} in Normal format", vcpCommandByte));
                }
            }

            // Failed reads stay null. A successful choice reading such as InputSource 0x11 becomes
            // "InputSelectHDMIOne", and an unlisted byte becomes "Default".
            if (value != null && featureType == FeatureType.NonContinuous)
            {
                value = vcpCodeGenerator.GetSubVcpFunctionOfByte((int)value, commandID).ToString();
            }
            return value;
        }

        /// <summary>
        /// Gets power consumption value and calculates the power required
        /// </summary>
        /// <param name="monitorModel"></param>
        /// <returns></returns>
        private string GetPowerConceptionValue(MonitorModel monitorModel)
        {
            // Rebuilds the curve for this monitor first; the interpolation below reads the fields
            // it fills.
            OnGetPowerConception(monitorModel);

            string returnPowerValue;

            double powerMultiplied;

            // Brightness 0 to 50 interpolates between points 2 and 3, 51 to 90 between points 3
            // and 4, and above 90 between points 4 and 5. For example, point 2 at 10, point 3 at
            // 20 and brightness 30 gives 10 + 30 × 0.2 = "16 W".
            if (brightnessValue <= 50)
            {
                powerConceptionCollection.TryGetValue(2, out double powerConceptionSecond);
                powerConceptionCollection.TryGetValue(3, out double powerConceptionThird);

                double powervalue = (powerConceptionThird - powerConceptionSecond) / 50;

                powerMultiplied = powerConceptionSecond + brightnessValue * powervalue;

                returnPowerValue = Math.Round(powerMultiplied, 1).ToString(CultureInfo.InvariantCulture) + " W";
            }
            else if (brightnessValue <= 90)
            {
                powerConceptionCollection.TryGetValue(3, out double powerConceptionThird);
                powerConceptionCollection.TryGetValue(4, out double powerConceptionFourth);

                double powervalue = (powerConceptionFourth - powerConceptionThird) / 40;

                // For example, point 3 at 20, point 4 at 28 and brightness 70 gives 20 + 0.2 × 20
                // = 24 W.
                powerMultiplied = powerConceptionThird + powervalue * (brightnessValue - 50);

                returnPowerValue = Math.Round(powerMultiplied, 1).ToString(CultureInfo.InvariantCulture) + " W";
            }
            else
            {
                powerConceptionCollection.TryGetValue(4, out double powerConceptionFourth);
                powerConceptionCollection.TryGetValue(5, out double powerConceptionFifth);

                double powervalue = (powerConceptionFifth - powerConceptionFourth) / 10;

                // Brightness 100 lands exactly on point 5.
                powerMultiplied = powerConceptionFourth + powervalue * (brightnessValue - 90);

                returnPowerValue = Math.Round(powerMultiplied, 1).ToString(CultureInfo.InvariantCulture) + " W";
            }

            // A point the monitor did not answer is NaN, which makes any sum using it NaN. An
            // exact 0 is treated the same way, and both show the not-available text.
            if (powerMultiplied == 0 || double.IsNaN(powerMultiplied))
            {
                returnPowerValue = " Data not available ";
            }

            return returnPowerValue;
        }

        /// <summary>
        /// Curve wattage by point number; after OnGetPowerConception every key from 1 to 5 is
        /// present, with NaN for failed points.
        /// </summary>
        private Dictionary<int, double> powerConceptionCollection;

        /// <summary>
        /// Gets power consumption collection
        /// </summary>
        /// <param name="monitorModel"></param>
        private void OnGetPowerConception(MonitorModel monitorModel)
        {
            // For each point from 1 to 5, the point number is written to the pointer feature, then
            // PowerUsage is read for that point. PowerConceptionList receives only the points that
            // succeed.
            int pointer = 1;

            powerConceptionCollection = new Dictionary<int, double>();

            PowerConceptionList = new ObservableCollection<PowerConception>();

            while (pointer <= 5)
            {
                int pointerPower = 0;

                PowerConception powerConception = new PowerConception();
                IVcpCodeGenerator vcpCodeGenerator = CreatorFactory.GetVcpCodeGenerator(monitorModel.IsLegacy);

                vcpCodeGenerator.GetHexValueOfCommandID(CommandID.PowerConceptionPointer, out bool isSubCodeArchitect, out FeatureType featureType, out byte vcpCommandByte, out byte subCodeByte, out VcpCodeType vcpCodeType);
                bool isPointSelected = MonitorVcpHandler.SetVcpFeature(monitorModel.MonitorHandle, vcpCommandByte, pointer);

                vcpCodeGenerator.GetHexValueOfCommandID(CommandID.PowerUsage, out isSubCodeArchitect, out featureType, out byte vcpCommandBytePower, out subCodeByte, out vcpCodeType);
                if (!isPointSelected || !MonitorVcpHandler.GetVcpFeature(monitorModel.MonitorHandle, vcpCommandBytePower, out pointerPower))
                {
                    // a point the monitor does not answer leaves a consumption that uses it not available
                    powerConceptionCollection.Add(pointer, double.NaN);
                    pointer++;
                    continue;
                }

                // The uppercase hex digits are split: the last two are the fraction and any before
                // them are whole watts. For example, 0x1A32 gives "1A32", watts 0x1A = 26 and
                // fraction digits 0x32 = 50.
                string vcpCommandByteValue = pointerPower.ToString("X");
                string curveConsumption;
                string wattConsumption;

                if (vcpCommandByteValue.Length == 4)
                {
                    curveConsumption = vcpCommandByteValue.Substring(2, 2);
                    wattConsumption = vcpCommandByteValue.Substring(0, 2);
                }
                else if (vcpCommandByteValue.Length == 3)
                {
                    curveConsumption = vcpCommandByteValue.Substring(1, 2);
                    wattConsumption = vcpCommandByteValue.Substring(0, 1);
                }
                else if (vcpCommandByteValue.Length == 1)
                {
                    // One or two digits carry no watt part; 0x4B gives 0.7 W.
                    curveConsumption = vcpCommandByteValue.Substring(0, 1);
                    wattConsumption = "0";
                }
                else
                {
                    curveConsumption = vcpCommandByteValue.Substring(0, 2);
                    wattConsumption = "0";
                }


                // Scales the fraction byte to tenths and truncates: 50 / 100 × 10 = 5, so 0.5, and
                // the example above gives 26 + 0.5 = 26.5 W.
                var calculatedCurve = Math.Truncate(Convert.ToInt32(curveConsumption, 16) / 100.0 * 10) / 10.0;

                var watt = Convert.ToInt32(wattConsumption, 16) + calculatedCurve;

                powerConception.Pointer = pointer;
                powerConception.Consumption = watt;

                powerConceptionCollection.Add(pointer, watt);
                PowerConceptionList.Add(powerConception);

                pointer++;
            }
        }

        /// <summary>
        /// Replaced on every pass, so after a fill it holds the points of the last monitor only.
        /// </summary>
        public ObservableCollection<PowerConception> PowerConceptionList { get; set; }
    }
}
