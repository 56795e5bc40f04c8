// Stand-in for Windows.Devices.Sensors (WinRT) off Windows: each sensor is a device of the description file (SENSORS_STUB_FILE);
// once a handler is attached, the device's readings are raised one after another, ReportInterval milliseconds apart.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Devices.Sensors
{
    public abstract class SensorStub<TSensor, TArgs> where TSensor : SensorStub<TSensor, TArgs>, new()
    {
        internal SensorDevice Device;
        internal Dictionary<string, object> Current;
        private TypedEventHandler<TSensor, TArgs> handlers;

        public string DeviceId => Device.Id;

        public uint ReportInterval { get; set; }

        public static Task<TSensor> FromIdAsync(string deviceId) => Task.FromResult(Open(deviceId));

        internal static TSensor Open(string deviceId)
        {
            SensorDevice device = SensorDevices.Find(deviceId);
            return device == null ? null : new TSensor { Device = device };
        }

        internal abstract TArgs Args(Dictionary<string, object> reading);

        internal void Add(TypedEventHandler<TSensor, TArgs> handler)
        {
            bool first = handlers == null;
            handlers += handler;
            if (first)
                new Thread(Raise) { IsBackground = true }.Start();
        }

        internal void Remove(TypedEventHandler<TSensor, TArgs> handler) => handlers -= handler;

        private void Raise()
        {
            foreach (Dictionary<string, object> reading in Device.Readings)
            {
                Thread.Sleep((int)ReportInterval);
                TypedEventHandler<TSensor, TArgs> handler = handlers;
                if (handler == null)
                    return;
                Current = reading;
                SensorDevices.Latest[Device.Id] = reading;
                handler((TSensor)this, Args(reading));
            }
        }
    }

    public abstract class SensorValues
    {
        internal Dictionary<string, object> Values;

        internal T Get<T>(string key) => SensorDevices.Get<T>(Values, key);
    }

    public enum AccelerometerReadingType { Standard }
    public enum SensorReadingType { Absolute }
    public enum MagnetometerAccuracy { Unknown, Unreliable, Approximate, High }
    public enum SimpleOrientation { NotRotated, Rotated90DegreesCounterclockwise, Rotated180DegreesCounterclockwise, Rotated270DegreesCounterclockwise, Faceup, Facedown }

    public sealed class Accelerometer : SensorStub<Accelerometer, AccelerometerReadingChangedEventArgs>
    {
        public static string GetDeviceSelector(AccelerometerReadingType readingType) => nameof(Accelerometer);
        public AccelerometerReading GetCurrentReading() => Current == null ? null : new AccelerometerReading { Values = Current };
        public event TypedEventHandler<Accelerometer, AccelerometerReadingChangedEventArgs> ReadingChanged { add => Add(value); remove => Remove(value); }
        internal override AccelerometerReadingChangedEventArgs Args(Dictionary<string, object> r) => new AccelerometerReadingChangedEventArgs { Reading = new AccelerometerReading { Values = r } };
    }
    public sealed class AccelerometerReading : SensorValues
    {
        public double AccelerationX => Get<double>(nameof(AccelerationX));
        public double AccelerationY => Get<double>(nameof(AccelerationY));
        public double AccelerationZ => Get<double>(nameof(AccelerationZ));
    }
    public sealed class AccelerometerReadingChangedEventArgs { public AccelerometerReading Reading { get; internal set; } }

    public sealed class SimpleOrientationSensor : SensorStub<SimpleOrientationSensor, SimpleOrientationSensorOrientationChangedEventArgs>
    {
        public static string GetDeviceSelector() => nameof(SimpleOrientationSensor);
        public SimpleOrientation GetCurrentOrientation() => SensorDevices.Get<SimpleOrientation>(Current, "Orientation");
        public event TypedEventHandler<SimpleOrientationSensor, SimpleOrientationSensorOrientationChangedEventArgs> OrientationChanged { add => Add(value); remove => Remove(value); }
        internal override SimpleOrientationSensorOrientationChangedEventArgs Args(Dictionary<string, object> r) => new SimpleOrientationSensorOrientationChangedEventArgs { Orientation = SensorDevices.Get<SimpleOrientation>(r, "Orientation") };
    }
    public sealed class SimpleOrientationSensorOrientationChangedEventArgs { public SimpleOrientation Orientation { get; internal set; } }

    public sealed class Gyrometer : SensorStub<Gyrometer, GyrometerReadingChangedEventArgs>
    {
        public static string GetDeviceSelector() => nameof(Gyrometer);
        public GyrometerReading GetCurrentReading() => Current == null ? null : new GyrometerReading { Values = Current };
        public event TypedEventHandler<Gyrometer, GyrometerReadingChangedEventArgs> ReadingChanged { add => Add(value); remove => Remove(value); }
        internal override GyrometerReadingChangedEventArgs Args(Dictionary<string, object> r) => new GyrometerReadingChangedEventArgs { Reading = new GyrometerReading { Values = r } };
    }
    public sealed class GyrometerReading : SensorValues
    {
        public double AngularVelocityX => Get<double>(nameof(AngularVelocityX));
        public double AngularVelocityY => Get<double>(nameof(AngularVelocityY));
        public double AngularVelocityZ => Get<double>(nameof(AngularVelocityZ));
    }
    public sealed class GyrometerReadingChangedEventArgs { public GyrometerReading Reading { get; internal set; } }

    public sealed class Magnetometer : SensorStub<Magnetometer, MagnetometerReadingChangedEventArgs>
    {
        public static string GetDeviceSelector() => nameof(Magnetometer);
        public MagnetometerReading GetCurrentReading() => Current == null ? null : new MagnetometerReading { Values = Current };
        public event TypedEventHandler<Magnetometer, MagnetometerReadingChangedEventArgs> ReadingChanged { add => Add(value); remove => Remove(value); }
        internal override MagnetometerReadingChangedEventArgs Args(Dictionary<string, object> r) => new MagnetometerReadingChangedEventArgs { Reading = new MagnetometerReading { Values = r } };
    }
    public sealed class MagnetometerReading : SensorValues
    {
        public float MagneticFieldX => Get<float>(nameof(MagneticFieldX));
        public float MagneticFieldY => Get<float>(nameof(MagneticFieldY));
        public float MagneticFieldZ => Get<float>(nameof(MagneticFieldZ));
        public MagnetometerAccuracy DirectionalAccuracy => Get<MagnetometerAccuracy>(nameof(DirectionalAccuracy));
    }
    public sealed class MagnetometerReadingChangedEventArgs { public MagnetometerReading Reading { get; internal set; } }

    public sealed class OrientationSensor : SensorStub<OrientationSensor, OrientationSensorReadingChangedEventArgs>
    {
        public static string GetDeviceSelector(SensorReadingType readingType) => nameof(OrientationSensor);
        public OrientationSensorReading GetCurrentReading() => Current == null ? null : new OrientationSensorReading { Values = Current };
        public event TypedEventHandler<OrientationSensor, OrientationSensorReadingChangedEventArgs> ReadingChanged { add => Add(value); remove => Remove(value); }
        internal override OrientationSensorReadingChangedEventArgs Args(Dictionary<string, object> r) => new OrientationSensorReadingChangedEventArgs { Reading = new OrientationSensorReading { Values = r } };
    }
    public sealed class OrientationSensorReading : SensorValues
    {
        public SensorQuaternion Quaternion => new SensorQuaternion { Values = Get<Dictionary<string, object>>(nameof(Quaternion)) };
        public MagnetometerAccuracy YawAccuracy => Get<MagnetometerAccuracy>(nameof(YawAccuracy));
    }
    public sealed class SensorQuaternion : SensorValues
    {
        public float W => Get<float>(nameof(W));
        public float X => Get<float>(nameof(X));
        public float Y => Get<float>(nameof(Y));
        public float Z => Get<float>(nameof(Z));
    }
    public sealed class OrientationSensorReadingChangedEventArgs { public OrientationSensorReading Reading { get; internal set; } }

    public sealed class Compass : SensorStub<Compass, CompassReadingChangedEventArgs>
    {
        public static string GetDeviceSelector() => nameof(Compass);
        public CompassReading GetCurrentReading() => Current == null ? null : new CompassReading { Values = Current };
        public event TypedEventHandler<Compass, CompassReadingChangedEventArgs> ReadingChanged { add => Add(value); remove => Remove(value); }
        internal override CompassReadingChangedEventArgs Args(Dictionary<string, object> r) => new CompassReadingChangedEventArgs { Reading = new CompassReading { Values = r } };
    }
    public sealed class CompassReading : SensorValues
    {
        public double HeadingMagneticNorth => Get<double>(nameof(HeadingMagneticNorth));
        public double? HeadingTrueNorth => Get<double?>(nameof(HeadingTrueNorth));
    }
    public sealed class CompassReadingChangedEventArgs { public CompassReading Reading { get; internal set; } }

    public sealed class LightSensor : SensorStub<LightSensor, LightSensorReadingChangedEventArgs>
    {
        public static string GetDeviceSelector() => nameof(LightSensor);
        public LightSensorReading GetCurrentReading() => Current == null ? null : new LightSensorReading { Values = Current };
        public event TypedEventHandler<LightSensor, LightSensorReadingChangedEventArgs> ReadingChanged { add => Add(value); remove => Remove(value); }
        internal override LightSensorReadingChangedEventArgs Args(Dictionary<string, object> r) => new LightSensorReadingChangedEventArgs { Reading = new LightSensorReading { Values = r } };
    }
    public sealed class LightSensorReading : SensorValues
    {
        public float IlluminanceInLux => Get<float>(nameof(IlluminanceInLux));
    }
    public sealed class LightSensorReadingChangedEventArgs { public LightSensorReading Reading { get; internal set; } }

    public sealed class ProximitySensor : SensorStub<ProximitySensor, ProximitySensorReadingChangedEventArgs>
    {
        public static string GetDeviceSelector() => nameof(ProximitySensor);
        public static ProximitySensor FromId(string sensorId) => Open(sensorId);
        public ProximitySensorReading GetCurrentReading() => Current == null ? null : new ProximitySensorReading { Values = Current };
        public event TypedEventHandler<ProximitySensor, ProximitySensorReadingChangedEventArgs> ReadingChanged { add => Add(value); remove => Remove(value); }
        internal override ProximitySensorReadingChangedEventArgs Args(Dictionary<string, object> r) => new ProximitySensorReadingChangedEventArgs { Reading = new ProximitySensorReading { Values = r } };
    }
    public sealed class ProximitySensorReading : SensorValues
    {
        public bool IsDetected => Get<bool>(nameof(IsDetected));
        public uint? DistanceInMillimeters => Get<uint?>(nameof(DistanceInMillimeters));
    }
    public sealed class ProximitySensorReadingChangedEventArgs { public ProximitySensorReading Reading { get; internal set; } }
}
