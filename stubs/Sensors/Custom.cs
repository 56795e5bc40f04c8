// Stand-in for Windows.Devices.Sensors.Custom (WinRT) off Windows: a custom sensor is a device of the description file (SENSORS_STUB_FILE)
// whose type is its vendor-defined type GUID; each reading is the map of property keys to values.
using System;
using System.Collections.Generic;
using Windows.Foundation;

namespace Windows.Devices.Sensors.Custom
{
    public sealed class CustomSensor : SensorStub<CustomSensor, CustomSensorReadingChangedEventArgs>
    {
        public static string GetDeviceSelector(Guid interfaceId) => interfaceId.ToString();
        public CustomSensorReading GetCurrentReading() => Current == null ? null : new CustomSensorReading(Current);
        public event TypedEventHandler<CustomSensor, CustomSensorReadingChangedEventArgs> ReadingChanged { add => Add(value); remove => Remove(value); }
        internal override CustomSensorReadingChangedEventArgs Args(Dictionary<string, object> r) => new CustomSensorReadingChangedEventArgs { Reading = new CustomSensorReading(r) };
    }

    public sealed class CustomSensorReading
    {
        internal CustomSensorReading(IReadOnlyDictionary<string, object> properties)
        {
            Properties = properties;
        }

        public IReadOnlyDictionary<string, object> Properties { get; }
    }

    public sealed class CustomSensorReadingChangedEventArgs { public CustomSensorReading Reading { get; internal set; } }
}
