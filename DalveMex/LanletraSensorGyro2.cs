/*
 * Connects a vendor custom sensor, identified by a vendor-defined type GUID, to the same
 * pointer-based callback scheme used for the default gyrometer. Enabling the custom default
 * sub-index builds a selector from the GUID and watches for matching devices. Through
 * LanletraWaitForSensor it waits until OnCustomDefaultGyro2Added has opened a CustomSensor into
 * the shared static field. Each reading is unpacked from the reading's property bag using keys
 * from the statically imported support class: a timestamp, three float axes and three raw integer
 * axes. These are packed into ASL_Gyro2CustomDefaultData and passed by pointer to cbFunOnEvent.
 * Disabling detaches the handler, stops the watcher and clears the sensor.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors.Custom;
using static DalveMex.LanletraSensorSupportFunc;

namespace DalveMex
{
    class LanletraSensorGyro2
    {
        /// <summary>
        /// The shared sensor instance. Null means no device is bound: enable then starts a new
        /// watcher, and the reading handler skips its work.
        /// </summary>
        private static CustomSensor clCustomDefaultGyro2 = null;                      // Custom Default Gyrometer 2 Sensor class
        /// <summary>
        /// Serializes the reading handler within this class only. The default gyrometer class has
        /// its own lock, so callbacks from the two classes are not ordered against each other.
        /// </summary>
        private static object syncLock = new object();
        private static DeviceWatcher watcherCustomDefaultGyro2;
        /// <summary>
        /// The vendor-defined sensor type that the selector in LanletraEnableGyro2 matches on. Only
        /// devices reporting this type are found, so a different value would find a different
        /// sensor or none.
        /// </summary>
        private static Guid sGUIDCustomDefaultGyro2DeviceVendorDefinedTypeID = new Guid("115babca-72c2-4ca3-a687-2800bfa30aad");
        /// <summary>
        /// Rebuilt from the GUID on each enable that finds no sensor bound, just before the watcher
        /// is created.
        /// </summary>
        private static string strCustomDefaultGyro2Selector;

        public static void OnCustomDefaultGyro2Stopped(DeviceWatcher watcher, object Gyro2DefaultSensorDeviceObj)
        {
            // When the device is unplugged, clCustomDefault* is null. This avoids access to memory out of range in function OnCustomDefaultGyro2ReadingChanged
            try
            {
                LanletraLogDebugMessage("OnCustomDefaultGyro2Stopped : Entry! \n", fptrLog);

                clCustomDefaultGyro2 = null;
            }
            catch (Exception e)
            {
                LanletraLogDebugMessage("Exception in OnCustomDefaultGyro2Stopped : " + e + "\n", fptrLog);
            }

            LanletraLogDebugMessage("OnCustomDefaultGyro2Stopped : Exit! \n", fptrLog);
        }

        /// <summary>
        /// An async void handler for the watcher's Added event; nothing awaits it, so errors are
        /// caught and logged here. The field is set when FromIdAsync completes, which is the
        /// condition LanletraEnableGyro2 waits on. If several matching devices are added, the last
        /// one to finish opening replaces the earlier ones.
        /// </summary>
        public static async void OnCustomDefaultGyro2Added(DeviceWatcher watcher, DeviceInformation Gyro2DefaultSensorDevice)
        {
            LanletraLogDebugMessage("OnCustomDefaultGyro2Added : Entry! \n", fptrLog);
                try
                {
                    // We have to wait for the device to be available.
                    clCustomDefaultGyro2 = await CustomSensor.FromIdAsync(Gyro2DefaultSensorDevice.Id);
                    if (clCustomDefaultGyro2 != null)
                    {
                        // The returned reading is discarded; values reach the caller only through
                        // ReadingChanged.
                        clCustomDefaultGyro2.GetCurrentReading();
                    }
                    else
                    {
                        LanletraLogDebugMessage("OnCustomDefaultGyro2Added : clCustomDefaultGyro2 is null\n", fptrLog);
                    }
                }
                catch (Exception e)
                {
                    LanletraLogDebugMessage("Exception in OnCustomDefaultGyro2Added : " + e + "\n", fptrLog);
                }

            LanletraLogDebugMessage("OnCustomDefaultGyro2Added : Exit! \n", fptrLog);
        }

        /// <summary>
        /// Raised by the sensor at the report interval. syncLock is taken before the try and
        /// released in the finally, so only one reading at a time fills the buffer and calls back.
        /// The lock is freed even when a property is missing or cannot be converted.
        /// </summary>
        unsafe private static void OnCustomDefaultGyro2ReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs Gyro2Data)
        {
            LanletraLogDebugMessage("OnCustomDefaultGyro2ReadingChanged : Entry! \n", fptrLog);
            Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN InArg = new ASL_ARG_IN();
                ASL_ARG_OUT OutArg = new ASL_ARG_OUT();
                ASL_Gyro2CustomDefaultData Gyro2CustomDefaultData = new ASL_Gyro2CustomDefaultData();
                ulong ulTempGyro2_CustomDefault_Mp2Timestamp = 0;
                float fTempGyro2_CustomDefault_X = 0.0f;
                float fTempGyro2_CustomDefault_Y = 0.0f;
                float fTempGyro2_CustomDefault_Z = 0.0f;
                int iTempGyro2_CustomDefault_RawX = 0;
                int iTempGyro2_CustomDefault_RawY = 0;
                int iTempGyro2_CustomDefault_RawZ = 0;

                // Checked again under the lock because disable or the Stopped handler may have
                // cleared the field after the event was raised; such readings are dropped without
                // a callback.
                if (clCustomDefaultGyro2 != null)
                {
                    // retrieve core values from custom sensor
                    var LanletraSensorValue = Gyro2Data.Reading;

                    // Sensor data -> X, Y, Z	                                                                
                    ulTempGyro2_CustomDefault_Mp2Timestamp = Convert.ToUInt64(LanletraSensorValue.Properties[CustomKey_Mp2Timestamp]);
                    // Values are looked up in the reading's Properties by keys from the support
                    // class: CustomKey entries 0 to 2 give the float axes and 3 to 5 the raw
                    // integer axes. A missing key, or a value Convert cannot turn into the target
                    // type, throws. The catch logs it and no callback is made for that reading.
                    // Unlike the default gyrometer, the float axes are not rounded.
                    fTempGyro2_CustomDefault_X = Convert.ToSingle(LanletraSensorValue.Properties[CustomKey[0]]);
                    fTempGyro2_CustomDefault_Y = Convert.ToSingle(LanletraSensorValue.Properties[CustomKey[1]]);
                    fTempGyro2_CustomDefault_Z = Convert.ToSingle(LanletraSensorValue.Properties[CustomKey[2]]);
                    // Convert.ToInt32 rounds a fractional value to the nearest integer, with ties
                    // going to even, and throws OverflowException for values outside the int
                    // range.
                    iTempGyro2_CustomDefault_RawX = Convert.ToInt32(LanletraSensorValue.Properties[CustomKey[3]]);
                    iTempGyro2_CustomDefault_RawY = Convert.ToInt32(LanletraSensorValue.Properties[CustomKey[4]]);
                    iTempGyro2_CustomDefault_RawZ = Convert.ToInt32(LanletraSensorValue.Properties[CustomKey[5]]);

                    Gyro2CustomDefaultData.uiGyro2_CustomDefault_Mp2Timestamp = ulTempGyro2_CustomDefault_Mp2Timestamp;

                    Gyro2CustomDefaultData.fGyro2_CustomDefault_X = fTempGyro2_CustomDefault_X;
                    Gyro2CustomDefaultData.fGyro2_CustomDefault_Y = fTempGyro2_CustomDefault_Y;
                    Gyro2CustomDefaultData.fGyro2_CustomDefault_Z = fTempGyro2_CustomDefault_Z;

                    Gyro2CustomDefaultData.iGyro2_CustomDefault_RawX = iTempGyro2_CustomDefault_RawX;
                    Gyro2CustomDefaultData.iGyro2_CustomDefault_RawY = iTempGyro2_CustomDefault_RawY;
                    Gyro2CustomDefaultData.iGyro2_CustomDefault_RawZ = iTempGyro2_CustomDefault_RawZ;

                    // The sensor index and sub-index tell the receiver that uiBufferData points to
                    // an ASL_Gyro2CustomDefaultData rather than the default gyrometer's struct.
                    InArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_GYRO2_SENSOR;
                    InArg.uiSensorSubIdx = (uint)ASL_SUB_INDEX_GYRO2.eSUB_GYRO2_CUSTOM_DEFAULT;

                    // The data struct and both argument structs are locals on this stack frame, so
                    // the pointers stay valid only until cbFunOnEvent returns. uiLength is the
                    // struct size in bytes, including any padding the layout adds.
                    OutArg.uiBufferData = &Gyro2CustomDefaultData;
                    OutArg.uiLength = (uint)sizeof(ASL_Gyro2CustomDefaultData);
                    cbFunOnEvent(&InArg, &OutArg);                   // CallBack  
                    LanletraLogDebugMessage("OnCustomDefaultGyro2ReadingChanged: Callback Done.\n", fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraLogDebugMessage("OnCustomDefaultGyro2ReadingChanged : Exception - " + e + "\n", fptrLog);
            }
            finally
            {
                LanletraLogDebugMessage("OnCustomDefaultGyro2ReadingChanged : Exit! \n", fptrLog);
                Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Accepts only the custom default sub-index; anything else returns failure. If a sensor is
        /// already bound, nothing is done and success is returned, which keeps repeated enables
        /// from adding a second handler. Exceptions become failure rather than reaching the caller.
        /// </summary>
        unsafe public static uint LanletraEnableGyro2(void* pInArg)
        {
            ASL_ARG_IN* InArg = (ASL_ARG_IN*)pInArg;
            ASL_STATUS retStatus = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraLogDebugMessage("LanletraEnableGyro2: Entry!\n", fptrLog);
            LanletraLogDebugMessage("LanletraEnableGyro2: SensorSubIdx: " + InArg->uiSensorSubIdx + "\n", fptrLog);

            try
            {
                if (InArg->uiSensorSubIdx == (uint)ASL_SUB_INDEX_GYRO2.eSUB_GYRO2_CUSTOM_DEFAULT) // DEFAULT CUSTOM GYRO 2
                {
                    if (clCustomDefaultGyro2 == null)
                    {
                        // The selector is derived from the vendor GUID, so the watcher reports
                        // only custom sensors of that type.
                        strCustomDefaultGyro2Selector = CustomSensor.GetDeviceSelector(sGUIDCustomDefaultGyro2DeviceVendorDefinedTypeID);
                        watcherCustomDefaultGyro2 = DeviceInformation.CreateWatcher(strCustomDefaultGyro2Selector);
                        watcherCustomDefaultGyro2.Added += OnCustomDefaultGyro2Added;
                        watcherCustomDefaultGyro2.Stopped += OnCustomDefaultGyro2Stopped;
                        // Receives the watcher and a condition that is true once
                        // OnCustomDefaultGyro2Added has stored a sensor. The null check below
                        // handles a return with none.
                        LanletraWaitForSensor(watcherCustomDefaultGyro2, () => clCustomDefaultGyro2 != null);

                        if (clCustomDefaultGyro2 != null)
                        {
                            LanletraLogDebugMessage("LanletraEnableGyro2: clCustomDefaultGyro2 is not null\n", fptrLog);

                            // ReportInterval is in milliseconds, so 16 requests about 60 readings
                            // per second. The handler is attached only after the interval is set.
                            clCustomDefaultGyro2.ReportInterval = 16;
                            clCustomDefaultGyro2.ReadingChanged += OnCustomDefaultGyro2ReadingChanged;
                        }
                        else
                        {
                            LanletraLogDebugMessage("LanletraEnableGyro2: clCustomDefaultGyro2 is null\n", fptrLog);
                            retStatus = ASL_STATUS.eSTATUS_FAILURE;
                        }
                    }
                }
                else
                {
                    LanletraLogDebugMessage("LanletraEnableGyro2: SensorSubIdx Not supported\n", fptrLog);
                    retStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception e)
            {
                LanletraLogDebugMessage("Exception in LanletraEnableGyro2 : " + e + "\n", fptrLog);
                retStatus = ASL_STATUS.eSTATUS_FAILURE;
            }

            LanletraLogDebugMessage("LanletraEnableGyro2 : Exit!\n", fptrLog);
            return (uint)retStatus;
        }

        /// <summary>
        /// Reverses LanletraEnableGyro2 for the custom default sub-index; any other value returns
        /// failure.
        /// </summary>
        unsafe public static uint LanletraDisableGyro2(void* pInArg)
        {
            ASL_ARG_IN* InArg = (ASL_ARG_IN*)pInArg;
            ASL_STATUS retStatus = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraLogDebugMessage("LanletraDisableGyro2: Entry!\n", fptrLog);
            LanletraLogDebugMessage("LanletraDisableGyro2: SensorSubIdx: " + InArg->uiSensorSubIdx + "\n", fptrLog);

            try
            {
                if (InArg->uiSensorSubIdx == (uint)ASL_SUB_INDEX_GYRO2.eSUB_GYRO2_CUSTOM_DEFAULT) // DEFAULT CUSTOM GYRO 2
                {
                    // While the sensor is still referenced, the handler is removed and the
                    // interval is reset to 0, the sensor's default.
                    if (clCustomDefaultGyro2 != null)
                    {
                        clCustomDefaultGyro2.ReadingChanged -= OnCustomDefaultGyro2ReadingChanged;
                        clCustomDefaultGyro2.ReportInterval = 0;
                    }
                    // The watcher handlers are removed before Stop, so the Stopped event that
                    // stopping raises does not reach OnCustomDefaultGyro2Stopped. The field is
                    // then cleared directly, so the next enable builds a fresh watcher.
                    watcherCustomDefaultGyro2.Added -= OnCustomDefaultGyro2Added;
                    watcherCustomDefaultGyro2.Stopped -= OnCustomDefaultGyro2Stopped;
                    watcherCustomDefaultGyro2.Stop();
                    clCustomDefaultGyro2 = null;
                }
                else
                {
                    LanletraLogDebugMessage("LanletraDisableGyro2: SensorSubIdx Not supported\n", fptrLog);
                    retStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception e)
            {
                LanletraLogDebugMessage("Exception in LanletraDisableGyro2 : " + e + "\n", fptrLog);
                retStatus = ASL_STATUS.eSTATUS_FAILURE;
            }

            LanletraLogDebugMessage("LanletraDisableGyro2 : Exit!\n", fptrLog);
            return (uint)retStatus;
        }
    }
}
