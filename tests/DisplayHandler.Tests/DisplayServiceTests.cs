using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Displays.DisplayHandler;
using IXVEVO.Displays.DisplayHandler.Enumerator;
using IXVEVO.Displays.DisplayHandler.Model;
using Xunit;

namespace DisplayHandler.Tests
{
    // Runs DisplayService on the Win32 (WIN32_STUB_FILE) and WMI (WMI_STUB_FILE) stand-ins with the described monitors in TestData.
    public class DisplayServiceTests
    {
        private static List<MonitorModel> GetDisplayDetails(string name)
        {
            // Each data set is a pair of files with one name: .txt for WIN32_STUB_FILE, .json for
            // WMI_STUB_FILE.
            var dataDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
            // Environment variables are process-wide; xUnit runs the tests of one class one after
            // another, and each sets them before making the service.
            Environment.SetEnvironmentVariable("WIN32_STUB_FILE", Path.Combine(dataDirectory, name + ".txt"));
            Environment.SetEnvironmentVariable("WMI_STUB_FILE", Path.Combine(dataDirectory, name + ".json"));
            // .Result blocks on the task; a failure surfaces wrapped in an AggregateException.
            return new DisplayService().GetDisplayDetails().Result;
        }

        [Fact]
        public void TwoMonitors_AreReturnedWithNamesEdidCapabilityAndModes()
        {
            var monitors = GetDisplayDetails("two");

            Assert.Equal(new[] { "UID4352", "UID4353" }, monitors.Select(m => m.Uid));
            var z27 = monitors[0];
            Assert.Equal(@"\\.\DISPLAY1\Monitor0", z27.DeviceName);
            Assert.Equal("HP Z27", z27.UserFriendlyName);
            Assert.Equal(("HPN", "HP Z27", "CNK9250ZZ1", 2019), (z27.Manufacturer, z27.ModelName, z27.SerialNumber, z27.YearOfManufacture));
            Assert.Equal((597, 336, "16:9", 27.0), (z27.WidthMM, z27.HeightMM, z27.AspectRatio, z27.ScreenSize));
            Assert.True(z27.ActiveStatus);
            Assert.Equal(128, z27.EdidBlock.Length);
            Assert.StartsWith("(prot(monitor)type(LCD)model(HP Z27)", z27.CapabilityString);
            Assert.Equal((true, true, true), (z27.IsLegacy, z27.PowerManagement, z27.IsDdcWorking));
            // The current resolution uses an upper-case X and the maximum a lower-case x.
            Assert.Equal(("2560 X 1440", 60, "2560 x 1440", 75), (z27.CurrrentResolution, z27.CurrentFrequency, z27.MaximumResolution, z27.MaximumFrequency));
            Assert.Equal(DisplayOrientation.Default, z27.DisplayOrientation);
            Assert.Equal((MonitorConnectionType.External, MonitorState.Connected), (z27.MonitorType, z27.MonitorConnectionState));

            var e24 = monitors[1];
            Assert.Equal((@"\\.\DISPLAY2\Monitor0", "HP E24 G5", "CN42110AB7"), (e24.DeviceName, e24.UserFriendlyName, e24.SerialNumber));
            Assert.Equal((false, false, true), (e24.IsLegacy, e24.PowerManagement, e24.IsDdcWorking));
            // Turned by 90 degrees, the current resolution reads 1080 X 1920 while the maximum
            // stays 1920 x 1080.
            Assert.Equal(("1080 X 1920", 60, "1920 x 1080", 60), (e24.CurrrentResolution, e24.CurrentFrequency, e24.MaximumResolution, e24.MaximumFrequency));
            Assert.Equal(DisplayOrientation.Degrees90, e24.DisplayOrientation);
        }

        [Fact]
        public void VcpValues_AreNumbersNamesAndPowerString()
        {
            var monitors = GetDisplayDetails("two");

            var legacy = monitors[0].AdditionalValues;
            // Numbers compare as boxed int through Equals, so a value stored as long or byte would
            // not match.
            Assert.Equal(new object[] { 40, 1234, "InputSelectDisplayPortOne", "ScpSixFiveK", "MovieorCinema", "sRGB", "22.3 W" },
                new[] { CommandID.Brightness, CommandID.BacklightHours, CommandID.InputSource, CommandID.SelectColorPreset, CommandID.ViewingModes, CommandID.ColorGamut, CommandID.PowerConceptionValue }.Select(c => legacy[c]));
            // Only a legacy monitor gets ViewingModes and SelectColorPreset; a non-legacy one gets
            // NonLegacyViewingModes instead.
            Assert.False(legacy.ContainsKey(CommandID.NonLegacyViewingModes));

            var nonLegacy = monitors[1].AdditionalValues;
            Assert.Equal(new object[] { 95, 310, "InputSelectHDMIOne", "P3D65", "22.5 W" },
                new[] { CommandID.Brightness, CommandID.BacklightHours, CommandID.InputSource, CommandID.NonLegacyViewingModes, CommandID.PowerConceptionValue }.Select(c => nonLegacy[c]));
            Assert.False(nonLegacy.ContainsKey(CommandID.SelectColorPreset));
        }

        [Fact]
        public void Fallbacks_UidForSerial_UnknownModel_FriendlyNames_DdcFailure_NullValues()
        {
            var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DisplayHandler.log");
            // Only log text written after this length is checked; a missing log counts from 0.
            var logStart = File.Exists(log) ? new FileInfo(log).Length : 0;

            var monitors = GetDisplayDetails("fallback");

            // No model name, serial in the EDID: the serial names the monitor
            var lg = monitors.Single(m => m.Uid == "UID256");
            Assert.Equal(("UnKnown", "812NTAB4Q152", "812NTAB4Q152", true), (lg.ModelName, lg.SerialNumber, lg.UserFriendlyName, lg.IsDdcWorking));
            Assert.Equal("18 W", lg.AdditionalValues[CommandID.PowerConceptionValue]);

            // No model name, no serial, no device string, no DDC answer
            var acer = monitors.Single(m => m.Uid == "UID257");
            Assert.Equal(("UnKnown", "UID257", "Generic PnP Monitor", false), (acer.ModelName, acer.SerialNumber, acer.UserFriendlyName, acer.IsDdcWorking));
            // Without a DDC answer the VCP entries stay present with null values, and power gets a
            // placeholder with spaces around it.
            Assert.Null(acer.AdditionalValues[CommandID.Brightness]);
            Assert.Null(acer.AdditionalValues[CommandID.InputSource]);
            Assert.Equal(" Data not available ", acer.AdditionalValues[CommandID.PowerConceptionValue]);

            string written;
            // FileShare.ReadWrite lets the file open while the logger may still hold it for
            // writing.
            using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(logStart, SeekOrigin.Begin);
                written = new StreamReader(stream).ReadToEnd();
            }
            Assert.Contains("GetValueFromVcp - Failed for the Command :16 in Normal format", written);
        }
    }
}
