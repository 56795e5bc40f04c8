using System.Collections;
using System.IO;
using System.Reflection;
using DataCollectionManager;
using Newtonsoft.Json.Linq;

namespace Tests.Shared
{
    // Shared by the collector manager's and the plug-in's tests: a clean working directory and collector factory,
    // and the WMI/EC description file of the stand-in.
    internal static class CollectorStandIns
    {
        // The Windows folders the code names are file name prefixes ("C:...") in the working directory.
        internal static void Reset()
        {
            foreach (var file in Directory.GetFiles(".", "C:*"))
            {
                File.Delete(file);
            }
            foreach (var dir in Directory.GetDirectories(".", "C:*"))
            {
                Directory.Delete(dir, true);
            }
            foreach (var name in new[] { "collectors", "dataCallbackDelegates" })
            {
                ((IDictionary)typeof(DataCollectorFactory).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            }
        }

        internal static void Wmi(string wmiFile, string classes, string registers, string notify, string readOnly, string driverService)
        {
            File.WriteAllText(wmiFile, $$"""
                { "classes": { "hpqBIntM": [ { "InstanceName": "ACPI\\PNP0C14\\0_0" } ] {{classes}},
                    "Win32_Service": [ { "Name": "TelemetryDriverService", "State": "{{driverService}}" }, { "Name": "TelemetryMonitorService", "State": "Running" } ] },
                  "ec": { "registers": { {{registers}} }, "readOnly": [ {{readOnly}} ], "notify": "{{notify}}" } }
                """);
        }

        internal static int Register(string wmiFile, int offset)
        {
            return (int)JObject.Parse(File.ReadAllText(wmiFile))["ec"]["registers"]["0x" + offset.ToString("X2")];
        }
    }
}
