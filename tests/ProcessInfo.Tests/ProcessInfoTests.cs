using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TouchpointProcessInfo;
using Xunit;

namespace ProcessInfo.Tests
{
    public class ProcessInfoTests : IDisposable
    {
        /// <summary>
        /// Ids of commands started by Start, so Dispose can kill whatever is still running.
        /// </summary>
        private readonly List<int> started = new List<int>();

        public ProcessInfoTests()
        {
            // one run per process in real use: the version info cache of an earlier run must not carry over
            typeof(ProcessInfoMain).Assembly.GetType("TouchpointProcessInfo.Providers.ResourceUsageProvider")
                .GetField("CacheFile", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        public void Dispose()
        {
            foreach (int pid in started)
            {
                // ArgumentException means the process has already gone. InvalidOperationException
                // means it ended before Kill.
                try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// Starts the command in the background of a waiting shell (Mono reports no processor time for its own children) and returns its id
        /// </summary>
        private int Start(string name, string command)
        {
            // "echo $!" prints the id of the backgrounded command, and "wait" keeps the shell
            // alive as its parent. The command's output goes to /dev/null, so the first stdout
            // line is the id. A command containing double quotes would break this quoting.
            Process sh = Process.Start(new ProcessStartInfo("sh", "-c \"" + command + " >/dev/null & echo $!; wait\"") { UseShellExecute = false, RedirectStandardOutput = true });
            int pid = int.Parse(sh.StandardOutput.ReadLine());
            started.Add(pid);
            // until the shell's fork has become the command (a Process opened before keeps the shell's name)
            for (int i = 0; i < 50 && File.ReadAllText("/proc/" + pid + "/comm").Trim() != name; i++) System.Threading.Thread.Sleep(100);
            return pid;
        }

        private static XElement Item(XDocument doc, int pid)
        {
            // a3 holds the process id. A process that is not listed gives null.
            return doc.Root.Elements("i").SingleOrDefault(i => (int)i.Element("a3") == pid);
        }

        [Fact]
        public void ResourceUsage_ListsProcessesSeenInBothSnapshots_WithCpuAndAttributes()
        {
            // Taken before the commands start, so their start times (c7) fall after it, with one
            // second of slack.
            DateTime before = DateTime.Now;
            int idle = Start("sleep", "sleep 60");
            // A busy loop in sh, which gives a process that certainly uses processor time between
            // snapshots.
            int busy = Start("sh", "while :; do :; done");
            // Exits during the run, so it is seen in only one snapshot and must be left out.
            int gone = Start("sleep", "sleep 1.5");

            int rc = ProcessInfoMain.Main(new[] { "-Provider", "ResourceUsage", "-OutputFile", "usage.xml", "-Attribute", "Site=Lab 4" });

            Assert.Equal(0, rc);
            XDocument doc = XDocument.Load("usage.xml");
            XElement sleep = Item(doc, idle);
            Assert.Equal("sleep", (string)sleep.Element("a2"));
            Assert.Equal("sleep", (string)sleep.Element("c6"));
            Assert.InRange((long)sleep.Element("c5"), 1, long.MaxValue);
            Assert.NotNull(sleep.Element("c2"));
            Assert.InRange((DateTime)sleep.Element("c7"), before.AddSeconds(-1), DateTime.Now);
            Assert.InRange((double)sleep.Element("c1"), 0, 1);
            Assert.InRange((double)Item(doc, busy).Element("c1"), 10, 100);
            Assert.Null(Item(doc, gone));
            // The attribute is written back verbatim, space included.
            Assert.Equal(new[] { "Site=Lab 4" }, doc.Root.Elements("s").Select(s => s.Value));
        }

        [Fact]
        public void ResourceUsage_VersionInfoComesFromAndGoesToCacheFile_UntilExpired()
        {
            // With a 3600 s expiry, the sleep entry (5 minutes old) is used, while the tail entry
            // (2 hours old) is expired and read again.
            int cached = Start("sleep", "sleep 60");
            int expired = Start("tail", "tail -f /dev/null");
            File.WriteAllText("versions.xml", new XDocument(new XElement("ArrayOfProcessVersionInfo",
                Entry("sleep", "/cached/sleep", "CachedProduct", DateTime.Now.AddMinutes(-5)),
                Entry("tail", "/old/tail", "StaleProduct", DateTime.Now.AddHours(-2)))).ToString());

            // "SLEEP" matches the process sleep, so names to cache compare without regard to case.
            int rc = ProcessInfoMain.Main(new[] { "-Provider", "ResourceUsage", "-OutputFile", "usage2.xml", "-CacheFile", "versions.xml",
                "-CacheExpirySeconds", "3600", "-ProcessNameToCache", "SLEEP,tail" });

            Assert.Equal(0, rc);
            XDocument doc = XDocument.Load("usage2.xml");
            Assert.Equal("CachedProduct", (string)Item(doc, cached).Element("c3"));
            Assert.Equal("Description of sleep", (string)Item(doc, cached).Element("c4"));
            Assert.Null(Item(doc, expired).Element("c3"));
            var cache = XDocument.Load("versions.xml").Root.Elements().ToDictionary(e => (string)e.Element("ProcessName"));
            Assert.Equal(new[] { "sleep", "tail" }, cache.Keys.OrderBy(k => k));
            Assert.Equal("CachedProduct", (string)cache["sleep"].Element("ProductName"));
            // The expired entry is rewritten from the running process with a fresh cache time.
            Assert.NotEqual("/old/tail", (string)cache["tail"].Element("FileName"));
            Assert.True((DateTime)cache["tail"].Element("CacheTime") > DateTime.Now.AddMinutes(-1));
        }

        private static XElement Entry(string name, string file, string product, DateTime time)
        {
            return new XElement("ProcessVersionInfo", new XElement("ProcessName", name), new XElement("FileName", file),
                new XElement("ProductName", product), new XElement("FileDescription", "Description of " + name), new XElement("CacheTime", time));
        }

        [Fact]
        public void WinStoreApps_WritesResolvedDisplayNames_LeavesOutUnresolved()
        {
            Environment.SetEnvironmentVariable("WIN32_STUB_FILE", Path.GetFullPath("sample/win32stub.txt"));

            int rc = ProcessInfoMain.Main(new[] { "-Provider", "WinStoreApps", "-CacheFile", "sample/WinStoreAppsCache.xml", "-OutputFile", "apps.xml" });

            Assert.Equal(0, rc);
            var apps = XDocument.Load("apps.xml").Root.Elements("WinStoreAppsInstallData")
                .Select(e => (int)e.Element("w1") + ":" + (string)e.Element("w3"));
            Assert.Equal(new[] { "0:Windows Calculator", "1:Alarms & Clock", "2:Paint 3D" }, apps);
        }

        [Fact]
        public void WinStoreApps_MissingCacheFile_IsLoggedAndItsErrorCodeReturned()
        {
            string missing = "missing-" + Guid.NewGuid() + ".xml";

            int rc = ProcessInfoMain.Main(new[] { "-Provider", "WinStoreApps", "-CacheFile", missing, "-OutputFile", "apps-missing.xml" });

            // 0x80070002 is the HRESULT for file not found.
            Assert.Equal(unchecked((int)0x80070002), rc);
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TouchpointProcessInfo.log"));
            Assert.Contains(log.Split('\n'), l => l.Contains(" ERROR ") && l.Contains(missing));
        }

        [Fact]
        public void DisplayDetails_OneEntryPerMonitor_WithVcpValuesAndPowerString()
        {
            Environment.SetEnvironmentVariable("WIN32_STUB_FILE", Path.GetFullPath("sample/monitors.txt"));
            Environment.SetEnvironmentVariable("WMI_STUB_FILE", Path.GetFullPath("sample/monitors-wmi.json"));

            int rc = ProcessInfoMain.Main(new[] { "-Provider", "DisplayDetails", "-OutputFile", "displays.xml" });

            Assert.Equal(0, rc);
            var displays = XDocument.Load("displays.xml").Root.Elements("DisplayDetailsData").ToList();
            Assert.Equal(new[] { "UID4352", "UID4353" }, displays.Select(d => (string)d.Element("d3")));
            // brightness, backlight hours, color preset, viewing mode, non-legacy viewing mode, power
            string[] vcp = { "d27", "d29", "d31", "d32", "d33", "d34" };
            Assert.Equal(new[] { "40", "1234", "ScpSixFiveK", "MovieorCinema", null, "22.3 W" }, vcp.Select(e => (string)displays[0].Element(e)));
            Assert.Equal(new[] { "95", "310", null, null, "P3D65", "22.5 W" }, vcp.Select(e => (string)displays[1].Element(e)));
            Assert.Equal(("HP Z27", "CNK9250ZZ1", 128), ((string)displays[0].Element("d11"), (string)displays[0].Element("d4"), Convert.FromBase64String((string)displays[0].Element("d12")).Length));
        }

        [Fact]
        public void CommandLine_UnknownProviderOrBadArgument_PrintsUsageAndReturnsInvalidArg()
        {
            // Console.Error is swapped to capture the usage text and restored in finally so later
            // output is not lost.
            TextWriter stderr = Console.Error;
            StringWriter error = new StringWriter();
            Console.SetError(error);
            try
            {
                // 0x80070057 is E_INVALIDARG.
                Assert.Equal(unchecked((int)0x80070057), ProcessInfoMain.Main(new[] { "-Provider", "Nothing", "-OutputFile", "x.xml" }));
                Assert.Equal(unchecked((int)0x80070057), ProcessInfoMain.Main(new[] { "-Provider", "ResourceUsage", "-OutputFile" }));
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("Unknown provider Nothing", error.ToString());
            Assert.Contains("Missing value of -OutputFile", error.ToString());
            Assert.Contains("Usage:", error.ToString());
            // A bad command line must not create the output file.
            Assert.False(File.Exists("x.xml"));
        }
    }
}
