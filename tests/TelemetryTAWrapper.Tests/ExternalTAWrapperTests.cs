using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DataCollectionManager;
using DateCollection.Common;
using HPAExternalAppLib.Model;
using HPAExternalAppLib.Model.ExternalConnectors;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using Xunit;

namespace TelemetryTAWrapper.Tests
{
    // ExternalTAWrapper driven through the host SDK interfaces, on the WMI/EC and power stand-ins
    // (description files written into the working directory).
    public class ExternalTAWrapperTests : IDisposable, ISender
    {
        /// <summary>
        /// A leading comma, because this text is appended after other WMI classes.
        /// ConfigManagerErrorCode 0 marks the device as working.
        /// </summary>
        private const string Driver = """, "Win32_PnPEntity": [ { "HardwareID": [ "ACPI\\IXV0C15" ], "ConfigManagerErrorCode": 0 } ]""";
        private const string Registers = """ "0x0B": 1 """;
        private readonly string wmiFile = Path.GetFullPath("wmi.json");
        private readonly IExternalEventMonitor plugin;

        /// <summary>
        /// Includes the hash code, so log lines from this instance can be told apart.
        /// </summary>
        public string Name => "host-" + GetHashCode();

        public ExternalTAWrapperTests()
        {
            CollectorStandIns.Reset();
            // The manager is static, so one left from an earlier test would otherwise carry over
            // into this one.
            Manager = null;
            Environment.SetEnvironmentVariable("WMI_STUB_FILE", wmiFile);
            Environment.SetEnvironmentVariable("POWER_STUB_FILE", Path.GetFullPath("power.json"));
            File.WriteAllText("power.json", """{ "PowerLineStatus": "Online", "BatteryChargeStatus": "High", "BatteryLifePercent": 1 }""");
            plugin = new ExternalTAWrapper();
        }

        public void Dispose()
        {
            plugin.Dispose();
        }

        // The plug-in keeps one CollectorManager for the process.
        private static ICollectorManager Manager
        {
            // Read by reflection, so renaming the field breaks these tests.
            get => (ICollectorManager)typeof(ExternalTAWrapper).GetField("_collectorManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            set => typeof(ExternalTAWrapper).GetField("_collectorManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        private void Wmi(string classes, string registers, string notify = "", string readOnly = "")
        {
            CollectorStandIns.Wmi(wmiFile, classes, registers, notify, readOnly, "Running");
        }

        private int Register(int offset)
        {
            return CollectorStandIns.Register(wmiFile, offset);
        }

        private static string Log()
        {
            return string.Concat(Directory.GetFiles(Path.Combine("C:\\ProgramData\\IXVEVO\\TelemetryDataCollector", "Logs")).Select(File.ReadAllText));
        }

        // One EC record: type, length 12, time and power state bits, duration 60 s, 12000 mV / 1500 mA.
        private static string Record(DataType type, DateTime time)
        {
            // Same bit layout as the collector's metrics word. Power state 1 reads as "Resume".
            var metrics = time.Second | time.Minute << 6 | time.Hour << 12 | time.Day << 17 | time.Month << 22 | 1 << 26;
            // After type and length come metrics, duration 60 little-endian, then big-endian
            // 0x2EE0 = 12000 mV and 0x05DC = 1500 mA, giving 12.0 V * 1.5 A = 18.0 W.
            var bytes = new byte[] { (byte)type, 12 }.Concat(BitConverter.GetBytes(metrics)).Concat(new byte[] { 60, 0, 0, 0, 0x2E, 0xE0, 0x05, 0xDC });
            // A trailing space, so records can be concatenated into one notification.
            return BitConverter.ToString(bytes.ToArray()).Replace('-', ' ') + " ";
        }

        [Fact]
        public void Load_SignedPluginWithDataCollectionManagerBeside_True_LibraryMissing_False()
        {
            Assert.True(plugin.OnLoad(null));

            var library = Path.Combine(Path.GetDirectoryName(typeof(ExternalTAWrapper).Assembly.Location), "DataCollectionManager.dll");
            File.Move(library, library + ".away");
            try
            {
                Assert.False(plugin.OnLoad(null));
            }
            finally
            {
                // Put back in finally, because every other test needs the library.
                File.Move(library + ".away", library);
            }
        }

        [Fact]
        public void Start_NeedsNotifyEvent_OnPcmDeviceConfiguresEcAndStarts()
        {
            Wmi(Driver, Registers);
            // Without a NotifyEvent subscriber, start fails before any manager is created.
            Assert.False(plugin.OnStart(null));
            Assert.Null(Manager);

            plugin.NotifyEvent += (sender, data) => { };
            Assert.True(plugin.OnStart(null));
            Assert.Equal(0, Register(0x0A));
            Assert.Equal(1, Register(0x0B));
            Assert.True(FileUtil.IsStarted("TechPulse", CollectorType.PCM));
        }

        [Fact]
        public void DeviceWithoutPcm_StartAndStopReturnFalse_Logged()
        {
            Wmi("", Registers);
            plugin.NotifyEvent += (sender, data) => { };
            Assert.False(plugin.OnStart(null));
            Assert.False(plugin.Stop());
            // Start and stop each log the unsupported message once.
            Assert.Equal(2, Log().Split(new[] { "Current device do not support PCM collection" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(1, Register(0x0B));
        }

        [Fact]
        public void Start_PcmListedButDriverGone_False_LogsFirmwareUpgrade()
        {
            Wmi("", Registers);
            // The file lists PCM, but WMI shows no driver, which is the case reported as needing a
            // firmware upgrade.
            File.WriteAllText("C:\\ProgramData\\IXVEVO\\TelemetryDataCollector\\TechPulse_SupportedCollectorTypes.txt", "PCM");
            plugin.NotifyEvent += (sender, data) => { };
            Assert.False(plugin.OnStart(null));
            Assert.Contains("TA wrapper start PCM collection fail. Need to upgrade firmware", Log());
        }

        [Fact]
        public void Delivery_EcNotification_ReachesNotifyEventAsTaPcmJson()
        {
            Wmi(Driver, Registers);
            var delivered = new BlockingCollection<IOutputData>();
            plugin.NotifyEvent += (sender, data) => delivered.Add(data);
            Assert.True(plugin.OnStart(null));

            var time = DateTime.Now.AddMinutes(-10);
            // Records carry whole seconds only, so the time is truncated to match field 6 exactly.
            time = time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond));
            Wmi(Driver, Registers, "00 " + Record(DataType.PCM_SENSOR, time) + Record(DataType.PCM_CHARGER, time.AddSeconds(1)));
            // Delivery happens on another thread, so this waits up to 10 s.
            Assert.True(delivered.TryTake(out var output, 10000));

            Assert.Equal(new[] { "7000.1" }, output.OutputMetadata.DataClassID);
            Assert.Equal(EnumDataOutputChannel.TELEMETRY_EXTERNAL_SERVICE, output.OutputMetadata.DataOutputChannel);
            Assert.Equal(EnumOutputDataKind.TELEMETRY_DATA, output.OutputMetadata.OutputDataKind);
            var items = JArray.Parse(output.JsonData);
            Assert.Equal(2, items.Count);
            for (var i = 0; i < 2; i++)
            {
                var item = items[i];
                Assert.Equal("1.0", (string)item["V"]);
                var dt = DateTime.ParseExact((string)item["DT"], "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
                // DT is the delivery time, not the sample time.
                Assert.InRange(dt, DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.Equal(i + 1, (int)item["I"]);
                // no smart battery: the records are stored as DT_PCM_SENSOR (3) and DT_PCM_CHARGER (4)
                Assert.Equal(3 + i, (int)item["1"]);
                Assert.Equal("Resume", (string)item["2"]);
                Assert.Equal(12.0, (double)item["3"]);
                Assert.Equal(1.5, (double)item["4"]);
                Assert.Equal(18.0, (double)item["5"]);
                Assert.Equal(time.AddSeconds(i).ToString("yyyyMMdd'T'HHmmss"), (string)item["6"]);
                // BaseUtcOffset leaves out daylight saving.
                Assert.Equal(TimeZoneInfo.Local.BaseUtcOffset.Hours, (int)item["7"]);
                Assert.Equal(60.0, (double)item["8"]);
                Assert.Equal(60, (int)item["9"]);
                Assert.Equal(0, (int)item["10"]);
                Assert.Equal(0, (int)item["11"]);
            }
        }

        [Fact]
        public void Stop_StopsCollectingAndReturnsItsResult()
        {
            Wmi(Driver, Registers);
            plugin.NotifyEvent += (sender, data) => { };
            Assert.True(plugin.OnStart(null));
            Assert.True(plugin.Stop());
            Assert.Equal(0, Register(0x0B));
            Assert.False(FileUtil.IsStarted("TechPulse", CollectorType.PCM));

            // the EC keeps 0x0B: the stop config does not verify
            Assert.True(plugin.OnStart(null));
            Wmi(Driver, Registers, readOnly: "\"0x0B\"");
            Assert.False(plugin.Stop());
            Assert.Contains("TA wrapper stop PCM collection fail", Log());
        }

        [Fact]
        public void Acknowledge_OnCompleteAndOnError_LogSenderName()
        {
            var acknowledge = (IAcknowledge)plugin;
            acknowledge.OnComplete(this);
            acknowledge.OnError(this, new InvalidOperationException("upload refused"));
            Assert.Contains("TA wrapper (" + Name + ") OnComplete", Log());
            Assert.Contains("TA wrapper (" + Name + ") OnError: upload refused", Log());
        }
    }
}
