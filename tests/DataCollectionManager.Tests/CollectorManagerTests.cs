using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DateCollection.Common;
using Tests.Shared;
using Xunit;

namespace DataCollectionManager.Tests
{
    // CollectorManager on the WMI/EC and power stand-ins; the description files are written into the working directory.
    public class CollectorManagerTests : IDisposable
    {
        // The Windows folder the code names is a file name prefix here.
        private const string Dir = "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector\\";
        private const string Client = "client";
        /// <summary>
        /// The class fragments start with a comma so they can follow other JSON members; an empty
        /// string adds no class at all.
        /// </summary>
        private const string Driver = """, "Win32_PnPEntity": [ { "HardwareID": [ "PCI\\VEN_8086", "ACPI\\IXV0C15" ], "ConfigManagerErrorCode": 0 } ]""";
        private const string Battery = """, "Win32_Battery": [ { "DeviceID": "1" } ]""";
        private const string Device = """ "0x0A": 0, "0x0B": 1 """;
        private readonly string wmiFile = Path.GetFullPath("wmi.json");
        private readonly string powerFile = Path.GetFullPath("power.json");
        private readonly List<CollectorManager> managers = new List<CollectorManager>();

        public CollectorManagerTests()
        {
            CollectorStandIns.Reset();
            Environment.SetEnvironmentVariable("WMI_STUB_FILE", wmiFile);
            Environment.SetEnvironmentVariable("POWER_STUB_FILE", powerFile);
            // Mains power by default, so StartCollecting does not read EC data at once; the
            // battery theory sets its own values.
            Power("Online", "High", 1);
        }

        public void Dispose()
        {
            // Every manager made through Manager() is disposed here, so tests need not dispose
            // their own.
            foreach (var manager in managers)
            {
                manager.Dispose();
            }
        }

        private void Wmi(string classes, string registers, string notify = "", string readOnly = "", string driverService = "Running")
        {
            CollectorStandIns.Wmi(wmiFile, classes, registers, notify, readOnly, driverService);
        }

        private void Power(string line, string charge, double percent)
        {
            // Invariant culture keeps the decimal point, so 0.05 is never written as "0,05" and
            // the JSON stays valid under a culture with a decimal comma.
            File.WriteAllText(powerFile, $$"""{ "PowerLineStatus": "{{line}}", "BatteryChargeStatus": "{{charge}}", "BatteryLifePercent": {{percent.ToString(CultureInfo.InvariantCulture)}} }""");
        }

        private int Register(int offset)
        {
            return CollectorStandIns.Register(wmiFile, offset);
        }

        private CollectorManager Manager(string clientId = Client)
        {
            var manager = new CollectorManager(clientId);
            managers.Add(manager);
            return manager;
        }

        private static string Log(string clientId)
        {
            // The trailing backslash is dropped so the only separator before Logs is the one
            // Path.Combine puts in.
            return File.ReadAllText(Path.Combine(Dir.TrimEnd('\\'), "Logs", "DataCollection_" + clientId + ".log"));
        }

        // One EC record: type, length 12, time bits (second 0-5, minute 6-11, hour 12-16, day 17-21, month 22-25), power, voltage/current.
        private static string Record(DataType type, DateTime time)
        {
            // Shift binds tighter than |, so no parentheses are needed. 12:34:56 on 7 March gives
            // 56 + 2176 + 49152 + 917504 + 12582912 = 13551800; the year is not stored.
            var metrics = time.Second | time.Minute << 6 | time.Hour << 12 | time.Day << 17 | time.Month << 22;
            // Two header bytes, four time bytes in machine order (little-endian on x86 and x64),
            // then eight more: 14 bytes, the 12 after the header.
            var bytes = new byte[] { (byte)type, 12 }.Concat(BitConverter.GetBytes(metrics)).Concat(new byte[] { 60, 0, 0, 0, 0x2E, 0xE0, 0x01, 0xF4 });
            // The trailing space lets records and the status and end marks be joined straight into
            // one notify string.
            return BitConverter.ToString(bytes.ToArray()).Replace('-', ' ') + " ";
        }

        private static DateTime Minutes(int ago)
        {
            var time = DateTime.Now.AddMinutes(-ago);
            // Cut to whole seconds because a record holds no fraction, so a parsed SampleTime can
            // equal the expected time exactly.
            return time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond));
        }

        [Fact]
        public void SupportedCollectors_DriverMatched_AsksEcSavesListAndLaterManagerReadsTheFile()
        {
            Wmi(Driver, Device);
            Assert.Equal(CollectorType.PCM, Assert.Single(Manager().GetSupportedCollectorTypes()));
            Assert.Equal(7, Register(0x0A));
            Assert.Equal(new[] { "PCM" }, File.ReadAllLines(Dir + Client + "_SupportedCollectorTypes.txt"));

            // Both registers now read 0, yet PCM still comes back and 0x0A stays 0: a new manager
            // for the same client takes the list from the saved file rather than the EC.
            Wmi(Driver, """ "0x0A": 0, "0x0B": 0 """);
            Assert.Equal(CollectorType.PCM, Assert.Single(Manager().GetSupportedCollectorTypes()));
            Assert.Equal(0, Register(0x0A));
        }

        [Fact]
        public void SupportedCollectors_ModelMatchedDeviceAnswers0xFF_SavesEmptyList_NothingMatched_Empty()
        {
            // 0x0A is read-only here, so it keeps answering 255 whatever is written; that answer
            // gives an empty list, which is still saved.
            Wmi(""", "Win32_ComputerSystem": [ { "SystemFamily": "103C_5336AN IXVEVO Book" } ]""", """ "0x0A": 255, "0x0B": 1 """, readOnly: "\"0x0A\"");
            Assert.Empty(Manager().GetSupportedCollectorTypes());
            Assert.Empty(File.ReadAllLines(Dir + Client + "_SupportedCollectorTypes.txt"));
            Assert.Contains(Strings.OtherDeviceActiveLog(), Log(Client));

            Wmi(""", "Win32_ComputerSystem": [ { "SystemFamily": "Other Book" } ]""", Device);
            // A new client id, so the empty list saved for "client" is not reused.
            Assert.Empty(Manager("other").GetSupportedCollectorTypes());
            Assert.Equal(0, Register(0x0A));
        }

        [Fact]
        public void Start_WritesSamplingAndStartConfigToEc_MarksClientStarted_AgainWritesNothing()
        {
            Wmi(Driver, Device);
            var manager = Manager();
            // Constructing the manager alone has already set 0x0A to 7.
            Assert.Equal(7, Register(0x0A));
            Assert.Equal(1, manager.StartCollecting());
            Assert.Equal(0, Register(0x0A));
            Assert.Equal(1, Register(0x0B));
            Assert.True(FileUtil.IsStarted(Client, CollectorType.PCM));

            // Already started: a second StartCollecting still returns 1 but leaves the 9s in
            // place.
            Wmi(Driver, """ "0x0A": 9, "0x0B": 9 """);
            Assert.Equal(1, manager.StartCollecting());
            Assert.Equal(9, Register(0x0B));
        }

        [Fact]
        public void Start_NotSupportedReturnsZero_DriverGoneWhilePcmListedReturnsMinusOne()
        {
            Wmi("", Device);
            // 0 means not supported.
            Assert.Equal(0, Manager().StartCollecting());

            // A saved list naming PCM while no driver is present gives -1 instead of 0.
            File.WriteAllText(Dir + "listed_SupportedCollectorTypes.txt", "PCM");
            Assert.Equal(-1, Manager("listed").StartCollecting());
        }

        [Fact]
        public void EcWrite_RegisterReadingBackAnotherValue_RetriedSevenTimesThenFails()
        {
            Wmi(Driver, Device, readOnly: "\"0x0B\"");
            // A failed config write makes StartCollecting return 0, like an unsupported device.
            Assert.Equal(0, Manager().StartCollecting());
            // the stop config (0x0B = 0) is written before the start and again after it failed: 7 tries each
            Assert.Equal(14, Regex.Matches(Log(Client), Regex.Escape(Strings.EcWriteRetryLog())).Count);
            Assert.Equal(2, Regex.Matches(Log(Client), Regex.Escape(Strings.EcConfigWriteFailedLog())).Count);
        }

        [Fact]
        public void Notification_ReadsParsesStoresAndCallsBack()
        {
            Wmi(Driver, Device);
            var manager = Manager();
            // The callback comes from a notification, so the test waits up to 10 s for it instead
            // of checking right away.
            var received = new BlockingCollection<List<IDataElement>>();
            manager.RegisterCallback(CollectorType.PCM, elements => received.Add(elements));
            Assert.Equal(1, manager.StartCollecting());

            // status 00, a sensor record, an empty 12-byte slot, a charger record, the end mark, a record past it
            var time = Minutes(10);
            // Type 00, length 00 and twelve zero bytes: an empty slot of record size that yields
            // no element.
            var slot = "00 00 " + string.Concat(Enumerable.Repeat("00 ", 12));
            // Nothing after the FF 00 end mark is parsed, so the third record is dropped.
            var notify = "00 " + Record(DataType.PCM_SENSOR, time) + slot + Record(DataType.PCM_CHARGER, time.AddSeconds(1)) + "FF 00 " + Record(DataType.PCM_SENSOR, time.AddSeconds(2));
            Wmi(Driver, Device, notify);
            Assert.True(received.TryTake(out var data, 10000));
            var elements = data.Cast<PcmDataElement>().ToList();
            Assert.Equal(new[] { time, time.AddSeconds(1) }, elements.Select(e => e.SampleTime));
            // Without a Win32_Battery entry the types carry a DT_ prefix.
            Assert.Equal(new[] { "DT_PCM_SENSOR", "DT_PCM_CHARGER" }, elements.Select(e => e.TelemetryType));

            // with a smart battery the types stay
            Wmi(Driver + Battery, Device, "00 " + Record(DataType.PCM_CHARGER, time.AddSeconds(5)));
            Assert.True(received.TryTake(out data, 10000));
            Assert.Equal("PCM_CHARGER", ((PcmDataElement)data.Single()).TelemetryType);
        }

        [Theory]
        [InlineData("Offline", "Critical", 0.5, true)]
        [InlineData("Offline", "High", 0.05, true)]
        [InlineData("Offline", "High", 0.5, false)]
        [InlineData("Online", "Critical", 0.05, false)]
        public void Start_OnBatteryCriticalOrUnder7Percent_ReadsAndStoresEcDataAtOnce(string line, string charge, double percent, bool read)
        {
            Power(line, charge, percent);
            Wmi(Driver, Device, "00 " + Record(DataType.PCM_SENSOR, Minutes(10)));
            var manager = Manager();
            var received = new List<IDataElement>();
            manager.RegisterCallback(CollectorType.PCM, elements => received.AddRange(elements));
            Assert.Equal(1, manager.StartCollecting());
            // A plain list is enough: when the read happens, the callback has run before
            // StartCollecting returns.
            Assert.Equal(read ? 1 : 0, received.Count);
        }

        [Fact]
        public void Stop_RemovesOnlyThisClient_LastOneWritesStopConfig_NotStartedIsLogged()
        {
            Wmi(Driver, Device);
            // Stopping a client that never started still returns true; it only logs.
            Assert.True(Manager("idle").StopCollecting());
            Assert.Contains(Strings.NotStartedLogPrefix() + "PCM" + Strings.NotStartedLogSuffix(), Log("idle"));

            var first = Manager("first");
            Assert.Equal(1, first.StartCollecting());
            var second = Manager("second");
            Assert.Equal(1, second.StartCollecting());
            Assert.True(first.StopCollecting());
            Assert.False(FileUtil.IsStarted("first", CollectorType.PCM));
            Assert.True(FileUtil.IsStarted("second", CollectorType.PCM));
            // The second client is still started, so the start config stays in 0x0B.
            Assert.Equal(1, Register(0x0B));

            // The last client to stop writes the stop config: both registers back to 0.
            Assert.True(second.StopCollecting());
            Assert.Equal(0, Register(0x0A));
            Assert.Equal(0, Register(0x0B));
        }

        [Fact]
        public void Stop_ServiceNotRunningKeepsNotifications_BothRunningEndsThem()
        {
            Wmi(Driver, Device, driverService: "Stopped");
            var manager = Manager();
            var received = new BlockingCollection<List<IDataElement>>();
            manager.RegisterCallback(CollectorType.PCM, elements => received.Add(elements));
            Assert.Equal(1, manager.StartCollecting());
            // With the driver service stopped, StopCollecting returns true but notifications keep
            // arriving.
            Assert.True(manager.StopCollecting());
            var notify = "00 " + Record(DataType.PCM_SENSOR, Minutes(10));
            Wmi(Driver, Device, notify, driverService: "Stopped");
            Assert.True(received.TryTake(out _, 10000));

            Wmi(Driver, Device, notify);
            Assert.True(manager.StopCollecting());
            Wmi(Driver, Device, "00 " + Record(DataType.PCM_SENSOR, Minutes(9)));
            // The shorter 2 s wait always runs out here, since no element may arrive.
            Assert.False(received.TryTake(out _, 2000));
        }
    }
}
