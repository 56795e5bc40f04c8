// Stand-in support off Windows: the sensor devices and their readings, read from the description file named by SENSORS_STUB_FILE.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Windows.Devices.Sensors
{
    internal sealed class SensorDevice
    {
        public string Id;
        public string Type;
        public int Delay;
        public Dictionary<string, object> Properties = new Dictionary<string, object>();
        public List<Dictionary<string, object>> Readings = new List<Dictionary<string, object>>();
    }

    internal static class SensorDevices
    {
        /// <summary>Latest reading each device raised, by device id.</summary>
        internal static readonly ConcurrentDictionary<string, Dictionary<string, object>> Latest = new ConcurrentDictionary<string, Dictionary<string, object>>();

        internal static List<SensorDevice> Load()
        {
            string path = Environment.GetEnvironmentVariable("SENSORS_STUB_FILE");
            if (string.IsNullOrEmpty(path))
                return new List<SensorDevice>();
            List<SensorDevice> devices = JObject.Parse(File.ReadAllText(path))["devices"]?.ToObject<List<SensorDevice>>() ?? new List<SensorDevice>();
            foreach (SensorDevice device in devices)
            {
                Plain(device.Properties);
                device.Readings.ForEach(Plain);
            }
            return devices;
        }

        internal static SensorDevice Find(string id) => Load().Find(d => d.Id == id);

        // Arrays and objects of the file become plain arrays and dictionaries, as a device reports them.
        private static void Plain(Dictionary<string, object> values)
        {
            foreach (string key in new List<string>(values.Keys))
            {
                if (values[key] is JArray array)
                    values[key] = array.ToObject<object[]>();
                else if (values[key] is JObject obj)
                    values[key] = obj.ToObject<Dictionary<string, object>>();
            }
        }

        internal static T Get<T>(IDictionary<string, object> values, string key)
        {
            if (values == null || !values.TryGetValue(key, out object value) || value == null)
                return default(T);
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)(value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, Convert.ToInt64(value)));
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
