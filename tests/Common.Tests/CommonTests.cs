using System;
using System.IO;
using System.Linq;
using DateCollection.Common;
using Newtonsoft.Json.Linq;
using Xunit;

public class CommonTests : IDisposable
{
    /// <summary>
    /// This is a machine-wide path, so these tests delete and overwrite the real status file.
    /// </summary>
    private const string StatusFile = "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector\\TelemetryStatus.json";

    public CommonTests()
    {
        // xUnit builds a new instance per test, so every test starts and ends with the shipped
        // signed config and freshly dropped singletons.
        TestConfig.Use(TestConfig.ShippedText);
    }

    public void Dispose()
    {
        TestConfig.Use(TestConfig.ShippedText);
    }

    [Fact]
    public void StartStatus_TwoAgentsOfOneCollector_BrokenFileRebuilt()
    {
        // Starting from no file, so both agents are added to a new status.
        File.Delete(StatusFile);
        FileUtil.SetStartStatus("agentA", CollectorType.PCM);
        FileUtil.SetStartStatus("agentB", CollectorType.PCM);
        Assert.True(FileUtil.IsStarted("agentA", CollectorType.PCM) && FileUtil.IsStarted("agentB", CollectorType.PCM));
        // agentA is not the last one while agentB is still started under the same collector.
        Assert.False(FileUtil.IsTheLastOneStatus("agentA", CollectorType.PCM));
        // The file holds the status encrypted, so agent names must never appear as plain text.
        Assert.DoesNotContain("agentA", File.ReadAllText(StatusFile));

        FileUtil.RemoveStartStatus("agentA", CollectorType.PCM);
        Assert.False(FileUtil.IsStarted("agentA", CollectorType.PCM));
        Assert.True(FileUtil.IsStarted("agentB", CollectorType.PCM));
        Assert.True(FileUtil.IsTheLastOneStatus("agentB", CollectorType.PCM));

        // not decryptable, and decryptable but without a start time: both deleted and rebuilt
        string noStartTime = Convert.ToBase64String(SecurityUtil.EncryptDataBytes("{\"PCM\":[{\"agent\":\"agentB\"}]}"));
        // One value that cannot be decrypted and one that decrypts but has no start time. Each
        // must be deleted and replaced by a status holding only the new agent.
        foreach (string broken in new[] { "AAAA", noStartTime })
        {
            File.WriteAllText(StatusFile, broken);
            string log = TestConfig.NewLog("statustest");
            FileUtil.SetStartStatus("agentC", CollectorType.PCM);
            Assert.Contains(Constants.DEUBG_FILE_EXIST_BUT_INVALID, File.ReadAllText(log));
            Assert.True(FileUtil.IsStarted("agentC", CollectorType.PCM));
            // The rebuilt file keeps none of the agents of the broken one.
            Assert.False(FileUtil.IsStarted("agentB", CollectorType.PCM));
            Assert.True(FileUtil.IsTheLastOneStatus("agentC", CollectorType.PCM));
        }
    }

    [Fact]
    public void SignedConfig_LoadedWhenSigned_RefusedWhenChangedOrMissing()
    {
        string log = TestConfig.NewLog("configtest");
        PCMInfo shipped = DataConfigManager.Instance.pcmInfo;
        Assert.Equal("Info", ConfigurationManager.Instance.GetString(Constants.LOG_LEVEL));
        Assert.Equal(("PCM", 60u, 3600u, 3, false), (shipped.Type, shipped.Config.CollectFrequency, shipped.Config.AggregateFrequency, shipped.Config.RetentionMonth, shipped.Config.MockData));

        // An edited config that is signed again with the project key is accepted.
        string changed = TestConfig.ShippedJson.Replace("\"RetentionMonth\": 3", "\"RetentionMonth\": 12");
        TestConfig.Use(TestConfig.Sign(changed));
        Assert.Equal(12, DataConfigManager.Instance.pcmInfo.Config.RetentionMonth);

        // The text is changed but the old signature is kept, so the check fails and nothing loads,
        // rather than falling back to defaults.
        TestConfig.Use(TestConfig.ShippedText.Replace("\"RetentionMonth\": 3", "\"RetentionMonth\": 12"));
        // The log is set up after Use has dropped the logger and before the managers are touched,
        // so the load failure lands in this file.
        log = TestConfig.NewLog("configtest");
        Assert.Null(DataConfigManager.Instance.pcmInfo);
        Assert.Null(ConfigurationManager.Instance.config);
        Assert.Contains(Constants.SIG_VALID_FAIL, File.ReadAllText(log));

        TestConfig.Use(null);
        log = TestConfig.NewLog("configtest");
        Assert.Null(DataConfigManager.Instance.pcmInfo);
        Assert.Null(ConfigurationManager.Instance.config);
        Assert.Contains(Constants.CONFIG_FIL_FOR_MSI, File.ReadAllText(log));
    }

    [Fact]
    public void Logger_WritesAtOrAboveLevelWithCaller_RollsAtSizeLimit()
    {
        // Emptying the folder keeps the rolled-file count below limited to files this test
        // creates.
        if (Directory.Exists(TestConfig.LogDir)) Directory.Delete(TestConfig.LogDir, true);
        string log = TestConfig.NewLog("logtest");
        // Debug is below the shipped Info level, so only the second line is written.
        Logger.Instance.WriteLog(ErrorLevel.Debug, "below level");
        Logger.Instance.WriteLog(ErrorLevel.Info, "at level");
        string line = File.ReadAllLines(log).Single();
        Assert.Matches(@"^\[Info\]\[[-0-9: .]+\]\[logtest\]\[CommonTests\]\[Logger_WritesAtOrAboveLevelWithCaller_RollsAtSizeLimit\] at level$", line);

        // Three older rolled files exist before the roll.
        for (int i = 0; i < 3; i++) File.WriteAllText(Path.Combine(TestConfig.LogDir, "DataCollection_logtest2001010100000" + i + ".log"), "old");
        // 3145728 bytes is 3 × 1024 × 1024, the size at which the next write rolls the file.
        using (var fs = File.OpenWrite(log)) fs.SetLength(3145728L);
        Logger.Instance.WriteLog(ErrorLevel.Error, "after roll");
        Assert.Equal("after roll", File.ReadAllLines(log).Single().Split(']').Last().Trim());
        var rolled = Directory.GetFiles(TestConfig.LogDir, "DataCollection_*.log").Where(f => f != log).Select(f => new FileInfo(f)).ToList();
        // Three old files plus the one just rolled make four, and only two remain. One of them is
        // the full file that was just rolled.
        Assert.Equal(2, rolled.Count);
        Assert.Contains(rolled, f => f.Length == 3145728L);

        // an unsigned config, with no line break after its closing brace, still sets the level
        TestConfig.Use(TestConfig.ShippedJson.Replace("\"Info\"", "\"Debug\""));
        log = TestConfig.NewLog("logtest");
        Logger.Instance.WriteLog(ErrorLevel.Debug, "unsigned debug");
        Assert.EndsWith("unsigned debug", File.ReadAllLines(log).Single());
    }

    [Fact]
    public void RecycleSampleData_DeletesDatedFilesOlderThanRetention()
    {
        string dir = "recycle";
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        DateTime latest = new DateTime(2024, 6, 15, 10, 0, 0);
        // Months -4, -3, -2 and 0 minus one day give 20240214, 20240314, 20240414 and 20240614.
        // With a retention of 3, the cut from 2024-06-15 falls at 2024-03-15.
        string[] files = new[] { -4, -3, -2, 0 }.Select(m => FileUtil.AddSuffix(Path.Combine(dir, "PcmSampleData.json"), latest.Date.AddMonths(m).AddDays(-1).ToString(Constants.FILE_NAME_DATETIME_FORMAT))).ToArray();
        Assert.Equal("PcmSampleData_20240614.json", Path.GetFileName(files[3]));
        foreach (string f in files.Append(Path.Combine(dir, "LastQueryTime.json"))) File.WriteAllText(f, "[]");

        FileUtil.RecycleSampleData(latest, 3, dir);
        Assert.Equal(new[] { false, false, true, true }, files.Select(File.Exists));
        // A file without a date suffix is never recycled.
        Assert.True(File.Exists(Path.Combine(dir, "LastQueryTime.json")));
    }

    private class Visitor : IBulkDataVisitor
    {
        public PcmDataElement Visited;
        public void VisitDataElement(PcmDataElement pcmDataElement) { Visited = pcmDataElement; }
        public void InsertData() { }
    }

    [Fact]
    public void PcmDataElement_AcceptsVisitor_DisplaysAllFields()
    {
        var element = new PcmDataElement { SchemaVersion = "9.8", SampleTime = new DateTime(2024, 5, 6, 7, 8, 9), TimeZone = 5, PowerState = "Resume",
            Bus = 1.25, Current = 0.5, Power = 0.625, Duration = 4321, TelemetryType = "PCM_CHARGER", CollectFrequency = 77 };
        var visitor = new Visitor();
        element.Accept(visitor);
        Assert.Same(element, visitor.Visited);

        string text = element.DisplayCurrentContent();
        foreach (string value in new[] { "9.8", "2024-05-06 07:08:09", "TimeZone: 5", "Resume", "1.25", "0.5", "0.625", "4321", "PCM_CHARGER", "77" })
            Assert.Contains(value, text);
    }

    [Fact]
    public void VerifyExternalLib_OnlyExistingAssembliesWithProjectKey()
    {
        string dir = Path.GetDirectoryName(typeof(Logger).Assembly.Location);
        Assert.True(SecurityUtil.VerifyExternalLib(new FileInfo(dir + "\\DateCollection.Common.dll")));
        Assert.False(SecurityUtil.VerifyExternalLib(new FileInfo(dir + "\\Missing.dll")));
        // The file exists but is not signed with the project key.
        Assert.False(SecurityUtil.VerifyExternalLib(new FileInfo(dir + "\\Newtonsoft.Json.dll")));
        Assert.True(SecurityUtil.VerifyApplicationSign());

        // a copy is accepted until one byte of its metadata (a field name in the string heap) is changed
        string copy = Path.Combine(Path.GetTempPath(), "SignCheck.Common.dll");
        byte[] bytes = File.ReadAllBytes(Path.Combine(dir, "DateCollection.Common.dll"));
        File.WriteAllBytes(copy, bytes);
        Assert.True(SecurityUtil.VerifyExternalLib(new FileInfo(copy)));
        // Code page 28591 maps each byte to one char, so the string index is the byte offset. XOR
        // 0x20 flips the case of one ASCII letter.
        bytes[System.Text.Encoding.GetEncoding(28591).GetString(bytes).IndexOf("FAILED_TO_VERIFY_LIB", StringComparison.Ordinal)] ^= 0x20;
        File.WriteAllBytes(copy, bytes);
        Assert.False(SecurityUtil.VerifyExternalLib(new FileInfo(copy)));
    }
}
