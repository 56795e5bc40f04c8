using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using DalveMex;
using Newtonsoft.Json.Linq;
using Xunit;
using static DalveMex.LanletraSensorSupportFunc;

namespace DalveMex.Tests
{
    /// <summary>
    /// The C-style API of DalveMex over the sensors stand-in: each test writes the description file (SENSORS_STUB_FILE),
    /// initializes the library with a callback that records every event, and uninitializes it at the end.
    /// </summary>
    public unsafe class DalveMexTests : IDisposable
    {
        private const string PrxSingleFace = "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 9";   // + 0..8
        private const string PrxMultiFace = "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 21";   // + 0..8
        private const string PrxPersonCount = "{d4247382-969d-4f24-bb14-fb9671870bbf} 83";

        /// <summary>
        /// Static because the callback is static. Every access is locked because events arrive on
        /// the watcher threads.
        /// </summary>
        private static readonly List<(uint Idx, uint Sub, byte[] Data)> Events = new List<(uint, uint, byte[])>();
        private static readonly CBOnEvent Callback = OnEvent;
        /// <summary>
        /// GetTempFileName creates the file, so each test instance has its own empty description
        /// file.
        /// </summary>
        private readonly string file = Path.GetTempFileName();

        public DalveMexTests()
        {
            // The variable is process-wide, so it must point at this test's file before the
            // library is initialized.
            Environment.SetEnvironmentVariable("SENSORS_STUB_FILE", file);
            lock (Events) Events.Clear();
            // No log stream and no additional info here. 0 means success, as in every call below.
            Assert.Equal(0u, LanletraLibInitialize(Callback, null, null));
        }

        public void Dispose()
        {
            // Uninitialize comes before the file is deleted, so no watcher reads a missing file.
            LanletraLibUninitialize();
            File.Delete(file);
        }

        private static uint OnEvent(void* pIn, void* pOut)
        {
            ASL_ARG_IN* inArg = (ASL_ARG_IN*)pIn;
            ASL_ARG_OUT* outArg = (ASL_ARG_OUT*)pOut;
            // The bytes are copied during the callback, so a recorded event does not depend on the
            // buffer after the callback returns.
            byte[] data = new byte[outArg->uiLength];
            Marshal.Copy((IntPtr)outArg->uiBufferData, data, 0, data.Length);
            lock (Events) Events.Add((inArg->uiSensorIdx, inArg->uiSensorSubIdx, data));
            return 0;
        }

        private void Describe(params JObject[] devices) =>
            File.WriteAllText(file, new JObject { ["devices"] = new JArray(devices) }.ToString());

        private static JObject Device(string type, params JObject[] readings) =>
            new JObject { ["id"] = type + "#0", ["type"] = type, ["readings"] = new JArray(readings) };

        /// <summary>A custom sensor reading: the timestamp is 1000 and CustomKey[k] is k + 1, unless set otherwise.</summary>
        private static JObject Custom(params (int Key, object Value)[] set)
        {
            // Example: with set (0, -5), CustomKey[0] is -5 and CustomKey[1] stays 2.
            JObject reading = new JObject { [CustomKey_Mp2Timestamp] = 1000 };
            for (int k = 0; k < CustomKey.Length; k++)
                reading[CustomKey[k]] = k + 1;
            foreach ((int key, object value) in set)
                reading[CustomKey[key]] = JToken.FromObject(value);
            return reading;
        }

        private static uint Enable(uint idx, uint sub)
        {
            ASL_ARG_IN inArg = new ASL_ARG_IN { uiSensorIdx = idx, uiSensorSubIdx = sub };
            return LanletraLibEnableSensor(&inArg);
        }

        private static uint Disable(uint idx, uint sub)
        {
            ASL_ARG_IN inArg = new ASL_ARG_IN { uiSensorIdx = idx, uiSensorSubIdx = sub };
            return LanletraLibDisableSensor(&inArg);
        }

        /// <summary>OR of all the enabled-sensor bit masks of the library.</summary>
        private static uint EnabledBits() =>
            typeof(LanletraSensorSupportFunc).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .Where(f => f.Name.StartsWith("uiIs") && f.Name.EndsWith("Enabled"))
                .Aggregate(0u, (bits, f) => bits | (uint)f.GetValue(null));

        private static List<byte[]> EventsOf(uint idx, uint sub)
        {
            lock (Events) return Events.Where(e => e.Idx == idx && e.Sub == sub).Select(e => e.Data).ToList();
        }

        private static byte[] WaitEvent(uint idx, uint sub, int count = 1)
        {
            // Waits up to 100 × 20 ms = 2 s for the count-th event of the sensor and sub-index,
            // then returns it (count is 1-based).
            for (int i = 0; i < 100 && EventsOf(idx, sub).Count < count; i++)
                Thread.Sleep(20);
            List<byte[]> events = EventsOf(idx, sub);
            Assert.True(events.Count >= count, $"no event {idx}:{sub}");
            return events[count - 1];
        }

        private static T As<T>(byte[] data) where T : unmanaged
        {
            // The event size must equal the struct size exactly, so a struct that is too short or
            // too long fails here.
            Assert.Equal(sizeof(T), data.Length);
            fixed (byte* p = data) return *(T*)p;
        }

        public static IEnumerable<object[]> Readings()
        {
            List<object[]> rows = new List<object[]>();
            void Row(uint idx, uint sub, JObject device, Action<byte[]> check) => rows.Add(new object[] { idx, sub, device, check });

            Row(0, 0, Device("Accelerometer", new JObject { ["AccelerationX"] = 0.5, ["AccelerationY"] = -0.25, ["AccelerationZ"] = -9.8 }), d =>
            {
                ASL_AccelDefaultData s = As<ASL_AccelDefaultData>(d);
                Assert.Equal((0.5f, -0.25f, -9.8f), (s.fAccel_Default_X, s.fAccel_Default_Y, s.fAccel_Default_Z));
            });
            Row(0, 1, Device("SimpleOrientationSensor", new JObject { ["Orientation"] = "Faceup" }), d =>
                Assert.Equal(4u, As<ASL_AccelSimpleOrientationData>(d).uiAccel_SimpleOrientation_DevOrientation));
            Row(0, 2, Device("1be54ef8-7a88-4cf5-a149-0c7369639f22", Custom((0, -5))), d =>
            {
                ASL_AccelRawCustomData s = As<ASL_AccelRawCustomData>(d);
                Assert.Equal((1000ul, -5, 4u, 21, 18u, 31u), (s.uiAccel_RawCustom_Mp2Timestamp, s.iAccel_RawCustom_X, s.uiAccel_RawCustom_LidState, s.iAccel_RawCustom_GyroX, s.uiAccel_RawCustom_OTDSource, s.uiAccel_RawCustom_WkmpCount));
            });
            Row(1, 0, Device("Gyrometer", new JObject { ["AngularVelocityX"] = 1.5, ["AngularVelocityY"] = 2.5, ["AngularVelocityZ"] = -3.5 }), d =>
            {
                ASL_GyroDefaultData s = As<ASL_GyroDefaultData>(d);
                Assert.Equal((1.5f, 2.5f, -3.5f), (s.fGyro_Default_X, s.fGyro_Default_Y, s.fGyro_Default_Z));
            });
            Row(2, 0, Device("Magnetometer", new JObject { ["MagneticFieldX"] = 10.5, ["MagneticFieldY"] = -20.25, ["MagneticFieldZ"] = 30, ["DirectionalAccuracy"] = "High" }), d =>
            {
                ASL_MagDefaultData s = As<ASL_MagDefaultData>(d);
                // High is MagnetometerAccuracy value 3.
                Assert.Equal((10.5f, -20.25f, 30f, 3u), (s.fMag_Default_X, s.fMag_Default_Y, s.fMag_Default_Z, s.uiMag_Default_DirectionalAccuracy));
            });
            Row(2, 1, Device("OrientationSensor", new JObject { ["Quaternion"] = new JObject { ["W"] = 0.5, ["X"] = 0.25, ["Y"] = -0.5, ["Z"] = 0.75 }, ["YawAccuracy"] = 2 }), d =>
            {
                ASL_MagRotVectorData s = As<ASL_MagRotVectorData>(d);
                Assert.Equal((0.5f, 0.25f, -0.5f, 0.75f, 2u), (s.fMag_RotVector_QuatW, s.fMag_RotVector_QuatX, s.fMag_RotVector_QuatY, s.fMag_RotVector_QuatZ, s.uiMag_RotVector_Accuracy));
            });
            Row(2, 2, Device("597e1aa2-bd3a-433a-84bf-0645f1260504", Custom()), d =>
            {
                ASL_MagRawCustomData s = As<ASL_MagRawCustomData>(d);
                Assert.Equal((1000ul, 1, 4u, 5f, 12u), (s.uiMag_RawCustom_MagMp2Timestamp, s.iMag_RawCustom_X, s.uiMag_RawCustom_MagAccuracy, s.fMag_RawCustom_QuatW, s.uiMag_RawCustom_CalibStatus));
            });
            Row(2, 3, Device("Compass", new JObject { ["HeadingMagneticNorth"] = 90.5, ["HeadingTrueNorth"] = 92.25 }), d =>
            {
                ASL_MagCompassData s = As<ASL_MagCompassData>(d);
                Assert.Equal((90.5f, 92.25f), (s.fMag_Compass_MagneticNorth, s.fMag_Compass_TrueNorth));
            });
            Row(3, 0, Device("78ebbf02-9b2d-49e6-92e6-09b6b9454e4f", Custom((2, 0.125))), d =>
            {
                ASL_SRADefaultData s = As<ASL_SRADefaultData>(d);
                Assert.Equal((1000ul, 1u, 2u, 0.125f, 10, 22u), (s.uiSRA_Default_Mp2Timestamp, s.uiSRA_Default_Angle, s.uiSRA_Default_Mode, s.fSRA_Default_X, s.iSRA_Default_RawX, s.uiSRA_Default_WkmpCount));
            });
            Row(4, 0, Device("LightSensor", new JObject { ["IlluminanceInLux"] = 321.5 }), d =>
            {
                ASL_ACSDefaultData s = As<ASL_ACSDefaultData>(d);
                // The reading has no light temperature, so 0 is reported.
                Assert.Equal((321.5f, 0u), (s.fACS_Default_Lux, s.uiACS_Default_Light_Temperature));
            });
            // CSD data valid (key 22), a 64-bit CSD capability 0 (key 23) and offset 0 valid (key 27) in version 1 (key 28)
            Row(4, 1, Device("dac63ff6-39e4-43b8-8193-963d1b54c93a", Custom((22, 1), (23, 5000000000L), (27, 1), (28, 1))), d =>
            {
                ASL_ACSCustomData s = As<ASL_ACSCustomData>(d);
                Assert.Equal((1000ul, 1f, 2u, 3f, 50f, 5000000000ul), (s.uiACS_Custom_Mp2Timestamp, s.fACS_Custom_LightLevel_Lux, s.uiACS_Custom_LightTemperature_Kelvins, s.fACS_Custom_LightChromaticityX, s.fACS_Custom_UnScaledLux, s.uiACS_Custom_CSD_0));
                Assert.Equal((30u, 49u), (s.sACS_Custom_Offset0DataV1.uiSerialNrHigh, s.sACS_Custom_Offset0DataV1.uiMod7Gain));
            });
            Row(5, 0, PrxDevice(1, 7, 550), d =>
            {
                ASL_PRXDefaultData s = As<ASL_PRXDefaultData>(d);
                // Distance 600 comes from DistanceInMillimeters. The face values come from keys 0
                // to 8, one person.
                Assert.Equal((1u, 600u, 1u, 1u), (s.uiPRX_Default_Detect, s.uiPRX_Default_Distance, s.uiPRX_Default_AttnDetect, s.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_DetectedPersonsCount));
                Assert.Equal((7u, 550u, -2.5f, 8f), (s.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_PersonId[0], s.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_Distance[0], s.sPRX_Default_FaceInfo.fPRX_Default_FaceInfo_HeadYaw[0], s.sPRX_Default_FaceInfo.fPRX_Default_FaceInfo_HeadAltitude[0]));
            });
            // With more than one person, the multi-face keys are used and each per-person value is
            // an array.
            Row(5, 0, PrxDevice(2, new[] { 7, 9 }, new[] { 550, 900 }), d =>
            {
                ASL_PRXDefaultData s = As<ASL_PRXDefaultData>(d);
                Assert.Equal((2u, 9u, 900u, 8f), (s.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_DetectedPersonsCount, s.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_PersonId[1], s.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_Distance[1], s.sPRX_Default_FaceInfo.fPRX_Default_FaceInfo_HeadAltitude[1]));
            });
            Row(5, 1, Device("d61de976-c666-4649-9895-ee1b7a6c8e1e", Custom()), d =>
            {
                ASL_PRXCustomDefaultData s = As<ASL_PRXCustomDefaultData>(d);
                Assert.Equal((1000ul, 1u, 4u, 6u, 26u, 0ul), (s.uiPRX_CustomDefault_Mp2Timestamp, s.uiPRX_CustomDefault_Presence, s.uiPRX_CustomDefault_SensitivityDistance, s.uiPRX_CustomDefault_LeaveTime, s.uiPRX_CustomDefault_WoVCount, s.uiPRX_CustomDefault_CSD_0));
            });
            Row(5, 2, Device("0acdaaba-30ac-4521-bfbd-be08e1653041", Custom()), d =>
            {
                ASL_PRXRecorderData s = As<ASL_PRXRecorderData>(d);
                // RecDataSize is 3, so only RecData[0] to [2] are filled and [3] stays 0.
                Assert.Equal((1u, 3u, 5ul, 6ul, 8ul, 0ul), (s.uiPRX_Rec_Counter, s.uiPRX_Rec_RecDataSize, s.uiPRX_Rec_HwInfoHigh, s.uiPRX_Rec_RecData[0], s.uiPRX_Rec_RecData[2], s.uiPRX_Rec_RecData[3]));
            });
            Row(5, 3, Device("9f3a7c72-2030-4354-b64c-c530c69c4b88", Custom()), d =>
            {
                ASL_PRXFaceInfo s = As<ASL_PRXFaceInfo>(d);
                Assert.Equal((1u, 2u, 3u, 7u, 9u, 57u), (s.uiPRX_FaceInfo_FaceNum, s.uiPRX_FaceInfo_Shoulder_surfing_status, s.sPRX_FaceInfo0.uiFaceInfo_FaceId, s.sPRX_FaceInfo4.uiFaceInfo_FaceId, s.sPRX_FaceInfo1.uiFaceInfo_Confidence, s.sPRX_FaceInfo4.uiFaceInfo_HeadAttnStatus));
            });
            Row(5, 4, Device("830559ba-8d49-4b3f-a9f6-df1e3ba1403a", Custom()), d =>
            {
                ASL_PRXGesturePostureInfo s = As<ASL_PRXGesturePostureInfo>(d);
                Assert.Equal((1u, 5u, 9, 13, 28ul), (s.sPRX_GestureInfo.uiLeft_x, s.sPRX_GestureInfo.uiGestureID, s.sPRX_PostureInfo.iFaceCenter_X, s.sPRX_PostureInfo.iShoulderLeft_Y, s.sPRX_RecognitionInfo.uiRecognition_JudgeInfo3));
            });
            Row(7, 0, Device("115babca-72c2-4ca3-a687-2800bfa30aad", Custom((0, 0.75))), d =>
            {
                ASL_Gyro2CustomDefaultData s = As<ASL_Gyro2CustomDefaultData>(d);
                Assert.Equal((1000ul, 0.75f, 2f, 6), (s.uiGyro2_CustomDefault_Mp2Timestamp, s.fGyro2_CustomDefault_X, s.fGyro2_CustomDefault_Y, s.iGyro2_CustomDefault_RawZ));
            });
            Row(16, 1, Device("e048133b-b046-48f6-ae62-bd6dbed9c300", Custom((12, 250.5))), d =>
            {
                ASL_VirtualCustomData s = As<ASL_VirtualCustomData>(d);
                Assert.Equal((1u, 7u, 12u, 250.5f), (s.uiVirtualCustom_IsAccelPresent, s.uiVirtualCustom_Mode, s.uiVirtualCustom_IsHumanPresent, s.fVirtualCustom_Lux));
            });
            return rows;
        }

        /// <summary>A proximity sensor detecting at 600 mm; person count, person ids and distances as the device's face properties.</summary>
        private static JObject PrxDevice(int persons, object personId, object distance)
        {
            // Index i is appended to the key prefix: i = 2 gives the key ending " 92" for one
            // person and " 212" for more.
            string[] keys = Enumerable.Range(0, 9).Select(i => (persons > 1 ? PrxMultiFace : PrxSingleFace) + i).ToArray();
            object PerPerson(object value) => persons > 1 ? (object)new JArray(Enumerable.Repeat(value, persons)) : value;
            JObject reading = new JObject { ["IsDetected"] = true, ["DistanceInMillimeters"] = 600, [keys[0]] = persons, [keys[1]] = JToken.FromObject(personId), [keys[2]] = JToken.FromObject(distance) };
            reading[keys[3]] = JToken.FromObject(PerPerson(1));
            reading[keys[4]] = JToken.FromObject(PerPerson(1.5));
            reading[keys[5]] = JToken.FromObject(PerPerson(-2.5));
            reading[keys[6]] = JToken.FromObject(PerPerson(3.5));
            reading[keys[7]] = JToken.FromObject(PerPerson(-10));
            reading[keys[8]] = JToken.FromObject(PerPerson(8));
            JObject device = Device("ProximitySensor", reading);
            // The person count is also a device property, which the library can request through
            // CreateFromIdAsync.
            device["properties"] = new JObject { [PrxPersonCount] = persons };
            return device;
        }

        [Theory]
        [MemberData(nameof(Readings))]
        public void EnabledSensorCallsBackEachDescribedReadingAndDisableUndoesIt(uint idx, uint sub, JObject device, Action<byte[]> check)
        {
            device["delay"] = 300;      // a device lookup slower than a fixed short wait
            Describe(device);

            Assert.Equal(0u, Enable(idx, sub));
            // Exactly one bit in all the masks together, that of the sub-index: sub 2 gives 4.
            Assert.Equal(1u << (int)sub, EnabledBits());
            check(WaitEvent(idx, sub));

            Assert.Equal(0u, Disable(idx, sub));
            Assert.Equal(0u, EnabledBits());
            // Disabling a sensor that is already disabled returns 1.
            Assert.Equal(1u, Disable(idx, sub));
        }

        [Theory]
        [InlineData(0, 0)]      // not described
        [InlineData(6, 0)]      // unknown sensor indexes
        [InlineData(9, 0)]
        [InlineData(0, 3)]      // unknown sub-indexes, of each sensor
        [InlineData(1, 1)]
        [InlineData(2, 4)]
        [InlineData(3, 1)]
        [InlineData(4, 2)]
        [InlineData(5, 5)]
        [InlineData(7, 1)]
        [InlineData(16, 0)]
        public void EnableFailsWithoutSettingABitForAnAbsentSensorOrUnknownIndex(uint idx, uint sub)
        {
            Describe(Device("Gyrometer"));

            // Only a Gyrometer is described, and index 1 has no sub-index 1, so no row here can
            // succeed.
            Assert.Equal(1u, Enable(idx, sub));
            Assert.Equal(0u, EnabledBits());
        }

        [Fact]
        public void GetSensorDataCopiesTheLatestProximityDataOfAnEnabledSubIndex()
        {
            Describe(Device("0acdaaba-30ac-4521-bfbd-be08e1653041", Custom()), Device("9f3a7c72-2030-4354-b64c-c530c69c4b88", Custom()),
                Device("830559ba-8d49-4b3f-a9f6-df1e3ba1403a", Custom()), PrxDevice(1, 7, 550));
            byte[] buffer = new byte[2048];
            fixed (byte* p = buffer)
            {
                ASL_ARG_OUT outArg = new ASL_ARG_OUT { uiBufferData = p };
                for (uint sub = 2; sub <= 4; sub++)
                {
                    ASL_ARG_IN inArg = new ASL_ARG_IN { uiSensorIdx = 5, uiSensorSubIdx = sub };
                    // Fails before the sub-index is enabled, even though the device is described.
                    Assert.Equal(1u, LanletraLibGetSensorData(&inArg, &outArg));      // not enabled yet
                    Assert.Equal(0u, Enable(5, sub));
                    byte[] reported = WaitEvent(5, sub);

                    Assert.Equal(0u, LanletraLibGetSensorData(&inArg, &outArg));
                    Assert.Equal((uint)reported.Length, outArg.uiLength);
                    Assert.Equal(reported, buffer.Take(reported.Length));
                    // A null output argument returns 1.
                    Assert.Equal(1u, LanletraLibGetSensorData(&inArg, null));
                }

                ASL_ARG_IN defaultArg = new ASL_ARG_IN { uiSensorIdx = 5, uiSensorSubIdx = 0 };
                Assert.Equal(0u, Enable(5, 0));
                // Sub-index 0 is enabled, yet its data comes only through the callback. Only
                // sub-indexes 2 to 4 are copied.
                Assert.Equal(1u, LanletraLibGetSensorData(&defaultArg, &outArg));     // reported by callback only
            }
        }

        [Fact]
        public void DisabledSensorStopsCallingBackAndCanBeEnabledAgain()
        {
            // Thirty readings with AngularVelocityX 0 to 29.
            Describe(Device("Gyrometer", Enumerable.Range(0, 30).Select(i => new JObject { ["AngularVelocityX"] = i }).ToArray()));

            Assert.Equal(0u, Enable(1, 0));
            WaitEvent(1, 0);
            Assert.Equal(0u, Disable(1, 0));
            int count = EventsOf(1, 0).Count;
            // After disabling, 300 ms pass with no new event. count < 30 shows the readings were
            // cut off.
            Thread.Sleep(300);
            Assert.Equal(count, EventsOf(1, 0).Count);
            Assert.True(count < 30);

            Assert.Equal(0u, Enable(1, 0));
            // Enabling again starts the readings over, so the next event has X = 0.
            Assert.Equal(0f, As<ASL_GyroDefaultData>(WaitEvent(1, 0, count + 1)).fGyro_Default_X);
        }

        [Fact]
        public void UninitializeDisablesEverySensorAndClearsTheCallback()
        {
            string log = file + ".log";
            Describe(Device("Accelerometer", new JObject()), Device("Compass", new JObject()), Device("115babca-72c2-4ca3-a687-2800bfa30aad", Custom()),
                PrxDevice(1, 7, 550), Device("0acdaaba-30ac-4521-bfbd-be08e1653041", Custom()), Device("e048133b-b046-48f6-ae62-bd6dbed9c300", Custom()));
            ASL_ADDITIONAL_INFO info = new ASL_ADDITIONAL_INFO { uiVersion = 1 };
            using (FileStream logStream = new FileStream(log, FileMode.Create))
            {
                Assert.Equal(0u, LanletraLibInitialize(Callback, logStream, &info));
                // The pointer itself is kept, not a copy, so info must outlive the library's use
                // of it.
                Assert.True(psAdditionalData == &info);
                // One sub-index each of the accelerometer, magnetometer, gyro2, proximity and
                // virtual sensors, two of them on proximity.
                foreach ((uint idx, uint sub) in new[] { (0u, 0u), (2u, 3u), (7u, 0u), (5u, 0u), (5u, 2u), (16u, 1u) })
                    Assert.Equal(0u, Enable(idx, sub));

                Assert.Equal(0u, LanletraLibUninitialize());
                Assert.Equal(0u, EnabledBits());
                Assert.Null(cbFunOnEvent);
                Assert.True(psAdditionalData == null);
                // Cleared here before the using block closes the stream the log writes to.
                fptrLog = null;
            }
            // The exit line was written before the stream closed.
            Assert.Contains("LanletraLibUninitialize : Exit!", File.ReadAllText(log));
            File.Delete(log);
        }
    }
}
