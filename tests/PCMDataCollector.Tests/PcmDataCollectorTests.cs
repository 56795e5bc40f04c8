using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DateCollection.Common;
using PCMDataCollector;
using Xunit;

/// <summary>
/// Every test starts and ends on the shipped config, because some tests swap in their own and the
/// config is shared by all collectors created afterwards.
/// </summary>
public class PcmDataCollectorTests : IDisposable
{
    public PcmDataCollectorTests()
    {
        TestConfig.Use(TestConfig.ShippedText);
    }

    public void Dispose()
    {
        TestConfig.Use(TestConfig.ShippedText);
    }

    private static PcmDataCollector NewCollector(string clientID)
    {
        // Stored samples and the last query time from an earlier run would change what
        // InsertDataSync stores and returns, so the client's data directory is removed first.
        string dir = Path.Combine(PCMDataConstants.PCM_DATA_DIR, clientID);
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        return new PcmDataCollector(new PcmSampleDataRepository(clientID));
    }

    // metrics word: second, minute, hour, day, month, power state; power word; last word big-endian: voltage | current
    private static byte[] Record(DateTime t, int state, uint duration, ushort voltage, ushort current)
    {
        // Bits 0-5 hold seconds, 6-11 minutes, 12-16 hour, 17-21 day, 22-25 month, and 26 up the
        // power state. No year is encoded, so the parser has to infer it.
        uint metrics = (uint)(t.Second | t.Minute << 6 | t.Hour << 12 | t.Day << 17 | t.Month << 22 | state << 26);
        // Voltage goes in the high 16 bits and current in the low 16. Reversing makes this word
        // big-endian, while metrics and duration keep BitConverter's byte order.
        byte[] last = BitConverter.GetBytes((uint)(voltage << 16 | current));
        Array.Reverse(last);
        // One record is 12 bytes: metrics, duration, then voltage/current.
        return BitConverter.GetBytes(metrics).Concat(BitConverter.GetBytes(duration)).Concat(last).ToArray();
    }

    private static List<IDataElement> Parse(PcmDataCollector collector, byte[] block, DataType type = DataType.PCM_SENSOR)
    {
        var elements = new List<IDataElement>();
        collector.ParseBinaryData(block, block.Length, type, ref elements);
        return elements;
    }

    [Fact]
    public void ParseBinaryData_RecordToElement_ShortBlockLogged()
    {
        var collector = NewCollector("parse");
        DateTime time = DateTime.Today.AddDays(-1).AddHours(13).AddMinutes(45).AddSeconds(30);
        // State 3 reads as "Suspend". Millivolts and milliamps become 3.333 V and 1.234 A, and
        // power is 3.333 * 1.234 = 4.112922, which becomes 4.113.
        var e = (PcmDataElement)Parse(collector, Record(time, 3, 5000, 3333, 1234), DataType.PCM_CHARGER).Single();
        Assert.Equal((time, "Suspend", 3.333, 1.234, 4.113, 5000L, "PCM_CHARGER", 60u, PCMDataConstants.schemaVersion),
            (e.SampleTime, e.PowerState, e.Bus, e.Current, e.Power, e.Duration, e.TelemetryType, e.CollectFrequency, e.SchemaVersion));

        string log = TestConfig.NewLog("parse");
        // Eight bytes is shorter than one 12-byte record, so no element comes back and the failure
        // is logged.
        Assert.Empty(Parse(collector, new byte[8]));
        Assert.Contains(Constants.FAILED_PARSE_BINARY, File.ReadAllText(log));
    }

    [Fact]
    public void ParseBinaryData_DateMoreThanTwoDaysAhead_IsLastYear()
    {
        var collector = NewCollector("year");
        // A date of today is not ahead, so it keeps the current year. A date ten days ahead can
        // only be from last year.
        Assert.Equal(DateTime.Today, ((PcmDataElement)Parse(collector, Record(DateTime.Today, 0, 1, 1, 1)).Single()).SampleTime);
        DateTime ahead = DateTime.Today.AddDays(10);
        Assert.Equal(ahead.AddYears(-1), ((PcmDataElement)Parse(collector, Record(ahead, 0, 1, 1, 1)).Single()).SampleTime);
    }

    private static PcmDataElement Element(DateTime t)
    {
        return new PcmDataElement { SchemaVersion = "1.0", SampleTime = t, PowerState = "Resume", Bus = 1.5, Current = 2, Power = 3,
            Duration = 60, TelemetryType = "PCM_SENSOR", CollectFrequency = 60 };
    }

    [Fact]
    public void InsertDataSync_StoresNewSamples_ReturnsFromLastQueryTime_Recycles()
    {
        var collector = NewCollector("store");
        var repo = new PcmSampleDataRepository("store");
        DateTime t0 = new DateTime(2024, 3, 10, 23, 59, 0);
        // The suffix dates old sample files relative to t0. The one 12 months back is recycled on
        // insert and the one 1 month back is kept.
        string OldFile(int months) => FileUtil.AddSuffix(Path.Combine(PCMDataConstants.PCM_DATA_DIR, "store", PCMDataConstants.SAMPLE_DATA_FILENAME), t0.AddMonths(-months).ToString(Constants.FILE_NAME_DATETIME_FORMAT));
        File.WriteAllText(OldFile(12), "[]");
        File.WriteAllText(OldFile(1), "[]");

        var returned = collector.InsertDataSync(new[] { Element(t0), Element(t0.AddMinutes(1)) }).Cast<PcmDataElement>().ToList();
        Assert.Equal(new[] { t0, t0.AddMinutes(1) }, returned.Select(e => e.SampleTime));
        Assert.Equal(("PCM_SENSOR", 1.5, 60L), (returned[1].TelemetryType, returned[1].Bus, returned[1].Duration));
        // The last query time moves to the newest stored sample.
        Assert.Equal(t0.AddMinutes(1), repo.GetLastQueryTime());
        Assert.False(File.Exists(OldFile(12)));
        Assert.True(File.Exists(OldFile(1)));

        // Samples already stored are neither stored again nor returned.
        Assert.Empty(collector.InsertDataSync(new[] { Element(t0), Element(t0.AddMinutes(1)) }));
        Assert.Equal(2, repo.QueryTimeRangePcmSampleData(t0, t0.AddDays(1)).Count);

        // Rewinding the last query time to t0 returns what lies after it: t0+1 from the store plus
        // the new t0+2, but not t0 itself.
        repo.SetLastQueryTime(t0);
        returned = collector.InsertDataSync(new[] { Element(t0.AddMinutes(2)) }).Cast<PcmDataElement>().ToList();
        Assert.Equal(new[] { t0.AddMinutes(1), t0.AddMinutes(2) }, returned.Select(e => e.SampleTime));
    }

    [Fact]
    public void InsertDataSync_Over290Queried_ReturnsOnlyNew()
    {
        var collector = NewCollector("many");
        DateTime t0 = new DateTime(2024, 3, 10, 8, 0, 0);
        Assert.Equal(290, collector.InsertDataSync(Enumerable.Range(0, 290).Select(i => Element(t0.AddMinutes(i)))).Count);

        // The query now covers all 291 stored samples, yet only the newly inserted one comes back.
        new PcmSampleDataRepository("many").SetLastQueryTime(t0.AddSeconds(-1));
        var returned = collector.InsertDataSync(new[] { Element(t0.AddMinutes(290)) });
        Assert.Equal(t0.AddMinutes(290), ((PcmDataElement)returned.Single()).SampleTime);
    }

    [Fact]
    public void ExecuteECStartStopOperation_WritesConfigsAndMarksStatus()
    {
        var collector = NewCollector("ec");
        var writes = new List<string>();
        bool ok = true;
        // The stub records each write call as "offset=value" pairs, and ok decides what the call
        // returns.
        collector.ExecuteECPM1WriteWMI = configs => { writes.Add(string.Join(",", configs.Select(c => c.offset.ToString("X") + "=" + c.value))); return ok; };

        Assert.True(collector.ExecuteECStartOperation());
        Assert.True(FileUtil.IsStarted("ec", CollectorType.PCM));
        Assert.True(collector.ExecuteECStopOperation());
        Assert.False(collector.isStarted);
        Assert.Equal(new[] { "A=1,B=0,A=2,B=59", "A=0,B=1", "A=0,B=0" }, writes);

        ok = false;
        writes.Clear();
        Assert.False(collector.ExecuteECStartOperation());
        Assert.False(collector.isStarted);
        // With failing writes, start gives up after the first call, so no more writes follow.
        Assert.Single(writes);
    }

    [Fact]
    public void EcSamplingRate_FromSignedConfig_Else60()
    {
        TestConfig.Use(TestConfig.Sign(TestConfig.ShippedJson.Replace("\"CollectFrequency\": 60", "\"CollectFrequency\": 30")));
        Assert.Equal(30u, NewCollector("rate").ecSamplingRate);

        // Without a config, the rate falls back to 60.
        TestConfig.Use(null);
        Assert.Equal(60u, NewCollector("rate").ecSamplingRate);
    }
}
