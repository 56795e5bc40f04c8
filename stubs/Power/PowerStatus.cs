// Stand-in for System.Windows.Forms.SystemInformation.PowerStatus off Windows (Mono does not implement it).
// The state is read at each call from the JSON description file named by POWER_STUB_FILE:
//   { "PowerLineStatus": "Offline", "BatteryChargeStatus": "Low, Critical", "BatteryLifePercent": 0.05 }
// What the file does not give is reported as unknown, as Windows does (Unknown, Unknown, 255 % = 2.55).
using System.IO;
using Newtonsoft.Json.Linq;

namespace System.Windows.Forms
{
    public enum PowerLineStatus
    {
        Offline = 0,
        Online = 1,
        Unknown = 255
    }

    [Flags]
    public enum BatteryChargeStatus
    {
        High = 1,
        Low = 2,
        Critical = 4,
        Charging = 8,
        NoSystemBattery = 128,
        Unknown = 255
    }

    public class PowerStatus
    {
        internal PowerStatus(JObject file)
        {
            PowerLineStatus = (PowerLineStatus)Enum.Parse(typeof(PowerLineStatus), (string)file["PowerLineStatus"] ?? "Unknown");
            BatteryChargeStatus = (BatteryChargeStatus)Enum.Parse(typeof(BatteryChargeStatus), (string)file["BatteryChargeStatus"] ?? "Unknown");
            BatteryLifePercent = (float?)file["BatteryLifePercent"] ?? 2.55f;
        }

        public PowerLineStatus PowerLineStatus { get; }
        public BatteryChargeStatus BatteryChargeStatus { get; }
        public float BatteryLifePercent { get; }
    }

    public class SystemInformation
    {
        public static PowerStatus PowerStatus
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("POWER_STUB_FILE");
                return new PowerStatus(string.IsNullOrEmpty(path) || !File.Exists(path) ? new JObject() : JObject.Parse(File.ReadAllText(path)));
            }
        }
    }
}
