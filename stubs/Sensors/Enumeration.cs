// Stand-in for Windows.Devices.Enumeration (WinRT) off Windows: the devices of the description file (SENSORS_STUB_FILE).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Sensors;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformation
    {
        internal DeviceInformation(string id, IReadOnlyDictionary<string, object> properties)
        {
            Id = id;
            Properties = properties;
        }

        public string Id { get; }

        public IReadOnlyDictionary<string, object> Properties { get; }

        public static DeviceWatcher CreateWatcher(string aqsFilter) => new DeviceWatcher(aqsFilter);

        /// <summary>The requested properties: from the latest reading of the device, else from its properties; null when neither has it.</summary>
        public static Task<DeviceInformation> CreateFromIdAsync(string deviceId, IEnumerable<string> additionalProperties)
        {
            SensorDevice device = SensorDevices.Find(deviceId) ?? throw new ArgumentException("No such device: " + deviceId);
            SensorDevices.Latest.TryGetValue(deviceId, out Dictionary<string, object> latest);
            Dictionary<string, object> properties = new Dictionary<string, object>();
            foreach (string key in additionalProperties)
            {
                object value = null;
                if (latest == null || !latest.TryGetValue(key, out value))
                    device.Properties.TryGetValue(key, out value);
                properties[key] = value;
            }
            return Task.FromResult(new DeviceInformation(deviceId, properties));
        }
    }

    /// <summary>
    /// Start returns at once; on another thread it raises Added for each described device whose type is the selector
    /// (after the device's "delay" in milliseconds, a slow lookup), then EnumerationCompleted. Stop raises Stopped.
    /// </summary>
    public sealed class DeviceWatcher
    {
        private readonly string selector;

        internal DeviceWatcher(string selector)
        {
            this.selector = selector;
        }

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;

        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;

        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        public void Start() => new Thread(Enumerate) { IsBackground = true }.Start();

        private void Enumerate()
        {
            foreach (SensorDevice device in SensorDevices.Load())
            {
                // The filter string is only compared with each device type; WinRT parses it as an
                // AQS query.
                if (!string.Equals(device.Type, selector, StringComparison.OrdinalIgnoreCase))
                    continue;
                Thread.Sleep(device.Delay);
                Added?.Invoke(this, new DeviceInformation(device.Id, device.Properties));
            }
            EnumerationCompleted?.Invoke(this, null);
        }

        public void Stop() => Stopped?.Invoke(this, null);
    }
}
