/*
 * Connects three Windows sensor sources to a native caller through pointer-based entry points: a
 * standard Accelerometer, a SimpleOrientationSensor, and a CustomSensor found by a vendor-defined
 * type GUID. LanletraEnableAccel picks a source from the sub-index in an ASL_ARG_IN. It then
 * creates a DeviceWatcher whose Added handler opens the sensor into a static field, waits until
 * that field is set, and subscribes a reading handler. Each reading handler packs its sample into
 * a stack struct, fills ASL_ARG_IN/ASL_ARG_OUT, and calls LanletraSensorSupportFunc.cbFunOnEvent
 * while holding one shared lock. LanletraDisableAccel detaches the handlers, stops the watcher and
 * clears the field, so the next enable runs discovery again. Errors are logged and returned as
 * eSTATUS_FAILURE, not thrown.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Devices;
using Windows.Devices.Sensors;
using Windows.Devices.Sensors.Custom;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using System.Threading;

namespace DalveMex
{  class LanletraSensorAccel
    {
        /// <summary>
        /// Opened standard accelerometer. OnDefaultAccelAdded sets it, and disable or
        /// OnDefaultAccelStopped clears it. Enable treats non-null as already enabled and does
        /// nothing for this source.
        /// </summary>
        private static Accelerometer clDefaultAccel = null;
        /// <summary>
        /// Opened orientation sensor. OnSimpleOrientationAccelAdded sets it, and disable or the
        /// Stopped handler clears it. Non-null makes enable skip this source.
        /// </summary>
        private static SimpleOrientationSensor clSimpleOrientationAccel = null;
        /// <summary>
        /// Opened vendor custom sensor. OnRawCustomAccelAdded sets it, and disable or
        /// OnRawCustomAccelStopped clears it. Non-null makes enable skip this source.
        /// </summary>
        private static CustomSensor clRawCustomAccel = null;
        /// <summary>
        /// Vendor-defined sensor type passed to CustomSensor.GetDeviceSelector, so the raw watcher
        /// matches only custom sensors of this type.
        /// </summary>
        private static Guid sGUIDRawCustomAccelDeviceVendorDefinedTypeID = new Guid("1BE54EF8-7A88-4CF5-A149-0C7369639F22");
        /// <summary>
        /// The watchers are kept so disable can detach their handlers and stop them. Each is
        /// replaced whenever enable runs while its sensor field is null.
        /// </summary>
        private static DeviceWatcher watcherDefaultAccel = null;
        private static DeviceWatcher watcherSimpleOrientationAccel = null;
        private static DeviceWatcher watcherRawCustomAccel = null;
        /// <summary>
        /// AQS selector built from the GUID when the raw source is enabled, then handed to
        /// CreateWatcher.
        /// </summary>
        private static string strRawCustomAccelSelector = null;
        /// <summary>
        /// One lock shared by all three reading handlers. At most one of them can be packing a
        /// sample or inside cbFunOnEvent at a time, even when events arrive on different threads.
        /// </summary>
        private static object syncLock = new Object();

        /// <summary>
        /// Forgets the opened sensor so the next enable starts discovery again. Disable detaches
        /// this handler before calling Stop, so Disable's own Stop does not reach it.
        /// </summary>
        public static void OnDefaultAccelStopped(DeviceWatcher watcher, object accelDefaultSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                clDefaultAccel = null;
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultAccelStopped : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Declared async void to match the watcher's Added event, so nothing awaits it. Every
        /// exception, including one from the awaited FromIdAsync, must be caught and logged here.
        /// The field is assigned when the await completes, and that assignment is what enable's
        /// wait predicate checks.
        /// </summary>
        public static async void OnDefaultAccelAdded(DeviceWatcher watcher, DeviceInformation accelDefaultSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelAdded : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                // If the watcher reports several matching devices, each Added call overwrites the
                // field, so the last device to finish opening is kept.
                clDefaultAccel = await Accelerometer.FromIdAsync(accelDefaultSensorDevice.Id);
                if (clDefaultAccel != null)
                {
                    clDefaultAccel.GetCurrentReading();
                } 
                else
                {
                    // A null result leaves the field null. Enable's wait predicate then stays
                    // false, and enable reports failure after the wait returns.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelAdded : clDefaultAccel is null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultAccelAdded : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelAdded : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// The Accelerometer calls this for each sample at the report interval set in enable. It
        /// builds the payload on the stack and hands the native callback pointers to it.
        /// </summary>
        unsafe private static void OnDefaultAccelReadingChanged(Accelerometer sender, AccelerometerReadingChangedEventArgs accelData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelReadingChanged : Entry! \n", LanletraSensorSupportFunc.fptrLog);
            // Enter is called before the try, so the finally block calls Exit only once the lock
            // is actually held.
            Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN sensorIdx;
                ASL_ARG_OUT sensorData;
                ASL_AccelDefaultData objDefaultAccelData;
                float fAcceleration_X = 0;
                float fAcceleration_Y = 0;
                float fAcceleration_Z = 0;

                // Guards against a sample that arrives after disable has cleared the field.
                // Nothing is sent in that case, but finally still releases the lock.
                if (clDefaultAccel != null)
                {
                    // Rounds each axis, in g, to five decimals before narrowing to float. For
                    // example, 0.98765432 becomes 0.98765.
                    fAcceleration_X = (float)Math.Round(accelData.Reading.AccelerationX, 5);
                    fAcceleration_Y = (float)Math.Round(accelData.Reading.AccelerationY, 5);
                    fAcceleration_Z = (float)Math.Round(accelData.Reading.AccelerationZ, 5);

                    objDefaultAccelData.fAccel_Default_X = fAcceleration_X;
                    objDefaultAccelData.fAccel_Default_Y = fAcceleration_Y;
                    objDefaultAccelData.fAccel_Default_Z = fAcceleration_Z;

                    // The top-level index is always the accel type. The sub-index tells the
                    // receiver which struct layout the buffer holds.
                    sensorIdx.uiSensorIdx = (uint)ASL_SENSOR_IDX.eATTR_SENSOR_TYPE_ACCEL;
                    sensorIdx.uiSensorSubIdx = (uint)ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_DEFAULT;

                    // This points at a stack local, which is valid only until this method returns,
                    // so the callee has to copy the data during the call.
                    sensorData.uiBufferData = &objDefaultAccelData;
                    // The byte size of the struct travels with the pointer, so the receiver knows
                    // how much the buffer holds.
                    sensorData.uiLength = (uint)sizeof(ASL_AccelDefaultData);

                    // Any exception raised while packing or during this call is caught below and
                    // logged, and the sample is lost. There is no retry.
                    LanletraSensorSupportFunc.cbFunOnEvent(&sensorIdx, &sensorData);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelReadingChanged: Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelReadingChanged : Exception - " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultAccelReadingChanged : Exit! \n", LanletraSensorSupportFunc.fptrLog);
                // Releasing in finally keeps an exception from leaving the lock held and blocking
                // all three reading handlers.
                Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Stopped handler for the orientation watcher. It clears the field so a later enable
        /// rediscovers the sensor, and disable detaches it before its own Stop.
        /// </summary>
        public static void OnSimpleOrientationAccelStopped(DeviceWatcher watcher, object accelSimpleOrientationSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                clSimpleOrientationAccel = null;
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnSimpleOrientationAccelStopped : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Opens the orientation sensor reported by the watcher. As with the default source, the
        /// last device to finish opening overwrites the field, and failures are only logged.
        /// </summary>
        public async static void OnSimpleOrientationAccelAdded(DeviceWatcher watcher, DeviceInformation accelSimpleOrientationSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelAdded : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                // Enable's wait predicate becomes true once this assignment stores a non-null
                // sensor.
                clSimpleOrientationAccel = await SimpleOrientationSensor.FromIdAsync(accelSimpleOrientationSensorDevice.Id);
                if (clSimpleOrientationAccel != null)
                {
                    clSimpleOrientationAccel.GetCurrentOrientation();
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelAdded : clSimpleOrientationAccel is null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnSimpleOrientationAccelAdded : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelAdded : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Raised on each orientation change rather than at a fixed rate; enable sets no report
        /// interval for this sensor. It uses the same lock and the same pointer-lifetime rule as
        /// the default handler.
        /// </summary>
        unsafe private static void OnSimpleOrientationAccelReadingChanged(SimpleOrientationSensor sender, SimpleOrientationSensorOrientationChangedEventArgs accelData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelReadingChanged : Entry! \n", LanletraSensorSupportFunc.fptrLog);
            Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN sensorIdx;
                ASL_ARG_OUT sensorData;
                ASL_AccelSimpleOrientationData objSimpleOrientationAccelData;
                uint uiDeviceOrientation = 0;

                if (clSimpleOrientationAccel != null)
                {
                    // The SimpleOrientation enum value passes through unchanged as a uint, so the
                    // native side has to use the same numbering as the Windows enum.
                    uiDeviceOrientation = (uint)accelData.Orientation;

                    objSimpleOrientationAccelData.uiAccel_SimpleOrientation_DevOrientation = uiDeviceOrientation;

                    sensorIdx.uiSensorIdx = (uint)ASL_SENSOR_IDX.eATTR_SENSOR_TYPE_ACCEL;
                    // This sub-index marks the buffer as an ASL_AccelSimpleOrientationData.
                    sensorIdx.uiSensorSubIdx = (uint)ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_SIMPLE_ORIENTATION;
                    
                    // Pointer to a stack local; it is valid only for the duration of the callback
                    // below.
                    sensorData.uiBufferData = &objSimpleOrientationAccelData;
                    sensorData.uiLength = (uint)sizeof(ASL_AccelSimpleOrientationData);
                    
                    LanletraSensorSupportFunc.cbFunOnEvent(&sensorIdx, &sensorData);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelReadingChanged: Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelReadingChanged : Exception - " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnSimpleOrientationAccelReadingChanged : Exit! \n", LanletraSensorSupportFunc.fptrLog);
                Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Stopped handler for the raw custom watcher. It clears the field so the next enable runs
        /// discovery again; disable detaches it before stopping the watcher.
        /// </summary>
        public static void OnRawCustomAccelStopped(DeviceWatcher watcher, object accelRawCustomSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                clRawCustomAccel = null;
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnRawCustomAccelStopped : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Opens the custom sensor whose id the GUID-filtered watcher reported. The last device to
        /// finish opening overwrites the field, and all exceptions are logged here because nothing
        /// awaits this method.
        /// </summary>
        public async static void OnRawCustomAccelAdded(DeviceWatcher watcher, DeviceInformation accelRawCustomSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelAdded : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                clRawCustomAccel = await CustomSensor.FromIdAsync(accelRawCustomSensorDevice.Id);
                if (clRawCustomAccel != null)
                {
                    clRawCustomAccel.GetCurrentReading();
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelAdded : clRawCustomAccel is null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnRawCustomAccelAdded : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelAdded : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Unpacks the custom sensor's property bag into the fixed ASL_AccelRawCustomData layout
        /// and sends it to the native callback. Values come from sender.GetCurrentReading(), not
        /// from the reading carried in the event args.
        /// </summary>
        unsafe private static void OnRawCustomAccelReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs accelData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelReadingChanged : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN sensorIdx;
                ASL_ARG_OUT sensorData;
                ASL_AccelRawCustomData objRawCustomAccelData;
                // The locals start at zero, but every one is overwritten inside the if before it
                // is stored. A failed conversion therefore drops the whole sample instead of
                // sending a partly filled struct.
                ulong uiAccel_RawCustom_Mp2Timestamp = 0;
                int iAccel_RawCustom_AccelX = 0, iAccel_RawCustom_AccelY = 0, iAccel_RawCustom_AccelZ = 0, iAccel_RawCustom_GyroX = 0, iAccel_RawCustom_GyroY = 0, iAccel_RawCustom_GyroZ = 0;
                uint uiAccel_RawCustom_LidState = 0, uiAccel_RawCustom_InBagStateActual = 0, uiAccel_RawCustom_InBagStateReported = 0, uiAccel_RawCustom_OutOfBag = 0, uiAccel_RawCustom_OnTableState = 0, uiAccel_RawCustom_Mode = 0, uiAccel_RawCustom_Angle = 0, uiAccel_RawCustom_PickUpCount = 0, uiAccel_RawCustom_StabilityTimer = 0, uiAccel_RawCustom_CalibStatus = 0, uiAccel_RawCustom_DeviceInBagMLC = 0, uiAccel_RawCustom_PowerState = 0, uiAccel_RawCustom_OutOfBagExpCounter = 0, uiAccel_RawCustom_CurrPacketNum = 0,uiAccel_RawCustom_OTDSource=0,uiAccel_RawCustom_IOBSource = 0, uiAccel_RawCustom_InTransportState = 0, uiAccel_RawCustom_WkmpCount = 0;
                if (clRawCustomAccel != null)
                {
                    // Properties is keyed by strings held in LanletraSensorSupportFunc. A key
                    // missing from this reading makes the indexer throw KeyNotFoundException,
                    // which aborts the whole sample through the catch.
                    CustomSensorReading currentReading = sender.GetCurrentReading();

                    // The timestamp uses its own key and is widened to 64 bits. Convert.ToUInt64
                    // returns 0 for a null property and throws OverflowException for a negative
                    // value.
                    uiAccel_RawCustom_Mp2Timestamp = Convert.ToUInt64(currentReading.Properties[LanletraSensorSupportFunc.CustomKey_Mp2Timestamp]);
                    // Accel and gyro axes are read as signed ints and every other field as
                    // unsigned. Convert.ToUInt32 throws OverflowException on a negative value,
                    // which drops the sample.
                    iAccel_RawCustom_AccelX = Convert.ToInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[0]]);
                    iAccel_RawCustom_AccelY = Convert.ToInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[1]]);
                    iAccel_RawCustom_AccelZ = Convert.ToInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[2]]);
                    uiAccel_RawCustom_LidState = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[3]]);
                    uiAccel_RawCustom_InBagStateActual = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[4]]);
                    uiAccel_RawCustom_InBagStateReported = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[5]]);
                    uiAccel_RawCustom_OutOfBag = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[6]]);
                    uiAccel_RawCustom_OnTableState = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[7]]);
                    uiAccel_RawCustom_Mode = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[8]]);
                    uiAccel_RawCustom_Angle = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[9]]);
                    uiAccel_RawCustom_PickUpCount = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[10]]);
                    uiAccel_RawCustom_StabilityTimer = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[11]]);
                    uiAccel_RawCustom_CalibStatus = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[12]]);
                    uiAccel_RawCustom_DeviceInBagMLC = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[13]]);
                    uiAccel_RawCustom_PowerState = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[14]]);
                    uiAccel_RawCustom_OutOfBagExpCounter = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[15]]);
                    uiAccel_RawCustom_CurrPacketNum = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[16]]);
                    uiAccel_RawCustom_OTDSource = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[17]]);
                    uiAccel_RawCustom_IOBSource = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[18]]);
                    uiAccel_RawCustom_InTransportState = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[19]]);
                    iAccel_RawCustom_GyroX = Convert.ToInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[20]]);
                    iAccel_RawCustom_GyroY = Convert.ToInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[21]]);
                    iAccel_RawCustom_GyroZ = Convert.ToInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[22]]);
                    // This reads key index 30. Indices 23 to 29 of CustomKey are not read by this
                    // handler.
                    uiAccel_RawCustom_WkmpCount = Convert.ToUInt32(currentReading.Properties[LanletraSensorSupportFunc.CustomKey[30]]);

                    // Fields are assigned in a different order from the reads: gyro comes after
                    // the packet number, and the two source fields come after gyro. Match fields
                    // by name, not by position, when editing.
                    objRawCustomAccelData.uiAccel_RawCustom_Mp2Timestamp = uiAccel_RawCustom_Mp2Timestamp;
                    objRawCustomAccelData.iAccel_RawCustom_X = iAccel_RawCustom_AccelX;
                    objRawCustomAccelData.iAccel_RawCustom_Y = iAccel_RawCustom_AccelY;
                    objRawCustomAccelData.iAccel_RawCustom_Z = iAccel_RawCustom_AccelZ;
                    objRawCustomAccelData.uiAccel_RawCustom_LidState = uiAccel_RawCustom_LidState;
                    objRawCustomAccelData.uiAccel_RawCustom_InBagStateActual = uiAccel_RawCustom_InBagStateActual;
                    objRawCustomAccelData.uiAccel_RawCustom_InBagStateReported = uiAccel_RawCustom_InBagStateReported;
                    objRawCustomAccelData.uiAccel_RawCustom_OutOfBag = uiAccel_RawCustom_OutOfBag;
                    objRawCustomAccelData.uiAccel_RawCustom_OnTableState = uiAccel_RawCustom_OnTableState;
                    objRawCustomAccelData.uiAccel_RawCustom_Mode = uiAccel_RawCustom_Mode;
                    objRawCustomAccelData.uiAccel_RawCustom_Angle = uiAccel_RawCustom_Angle;
                    objRawCustomAccelData.uiAccel_RawCustom_PickUpCount = uiAccel_RawCustom_PickUpCount;
                    objRawCustomAccelData.uiAccel_RawCustom_StabilityTimer = uiAccel_RawCustom_StabilityTimer;
                    objRawCustomAccelData.uiAccel_RawCustom_CalibStatus = uiAccel_RawCustom_CalibStatus;
                    objRawCustomAccelData.uiAccel_RawCustom_DeviceInBagMLC = uiAccel_RawCustom_DeviceInBagMLC;
                    objRawCustomAccelData.uiAccel_RawCustom_PowerState = uiAccel_RawCustom_PowerState;
                    // The value read as OutOfBagExpCounter goes into the struct field named
                    // uiAccel_RawCustom_OutOfBagCounter.
                    objRawCustomAccelData.uiAccel_RawCustom_OutOfBagCounter = uiAccel_RawCustom_OutOfBagExpCounter;
                    objRawCustomAccelData.uiAccel_RawCustom_CurrPacketNum = uiAccel_RawCustom_CurrPacketNum;
                    objRawCustomAccelData.iAccel_RawCustom_GyroX = iAccel_RawCustom_GyroX;
                    objRawCustomAccelData.iAccel_RawCustom_GyroY = iAccel_RawCustom_GyroY;
                    objRawCustomAccelData.iAccel_RawCustom_GyroZ = iAccel_RawCustom_GyroZ;
                    objRawCustomAccelData.uiAccel_RawCustom_OTDSource = uiAccel_RawCustom_OTDSource;
                    objRawCustomAccelData.uiAccel_RawCustom_IOBSource = uiAccel_RawCustom_IOBSource;
                    objRawCustomAccelData.uiAccel_RawCustom_InTransportState = uiAccel_RawCustom_InTransportState;
                    objRawCustomAccelData.uiAccel_RawCustom_WkmpCount = uiAccel_RawCustom_WkmpCount;

                    sensorIdx.uiSensorIdx = (uint)ASL_SENSOR_IDX.eATTR_SENSOR_TYPE_ACCEL;
                    // The ACCEL_RAW sub-index tells the receiver to read the buffer as
                    // ASL_AccelRawCustomData, and the size below is that struct's byte size.
                    sensorIdx.uiSensorSubIdx = (uint)ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_RAW;
                    
                    // Stack pointer again: valid only until this handler returns, so the callee
                    // copies the data or loses it.
                    sensorData.uiBufferData = &objRawCustomAccelData;
                    sensorData.uiLength = (uint)sizeof(ASL_AccelRawCustomData);

                    LanletraSensorSupportFunc.cbFunOnEvent(&sensorIdx, &sensorData);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelReadingChanged: Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelReadingChanged : Exception - " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomAccelReadingChanged: Exit!\n", LanletraSensorSupportFunc.fptrLog);
                Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Native enable entry point. pInArg must point to an ASL_ARG_IN, and only its sub-index is
        /// read. It returns ASL_STATUS as a uint. The result is success when the sensor was already
        /// open, or was opened and subscribed. It is failure for an unknown sub-index, for a sensor
        /// that was still null after the wait, or for any caught exception.
        /// </summary>
        unsafe public static uint LanletraEnableAccel(void* pInArg)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: Entry!\n", LanletraSensorSupportFunc.fptrLog);
            
            // The pointer is only read; nothing is written back through it.
            ASL_ARG_IN* pRefArg_In = (ASL_ARG_IN*)pInArg;
            ASL_STATUS status = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: SensorSubIdx: " + pRefArg_In->uiSensorSubIdx + "\n", LanletraSensorSupportFunc.fptrLog);
            
            try
            {
                // Casting any uint to the enum is legal, so the default branch is the only check
                // on the sub-index value.
                switch ((ASL_SENSOR_ACCEL_IDX)(pRefArg_In->uiSensorSubIdx))
                {
                    case ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_DEFAULT:
                        {
                            // Skipping an already-open sensor keeps ReadingChanged from being
                            // subscribed twice; a second subscription would deliver every sample
                            // to the callback twice.
                            if (clDefaultAccel == null)
                            {
                                // The selector matches only accelerometers of the Standard reading
                                // type.
                                watcherDefaultAccel = DeviceInformation.CreateWatcher(Accelerometer.GetDeviceSelector(AccelerometerReadingType.Standard));
                                watcherDefaultAccel.Added += OnDefaultAccelAdded;
                                watcherDefaultAccel.Stopped += OnDefaultAccelStopped;
                                // LanletraWaitForSensor receives the watcher and a predicate that
                                // turns true once OnDefaultAccelAdded stores an opened sensor. The
                                // field is checked again after it returns, whatever made it
                                // return.
                                LanletraSensorSupportFunc.LanletraWaitForSensor(watcherDefaultAccel, () => clDefaultAccel != null);


                                // Still null means no sensor was opened before the wait ended, so
                                // failure is reported and no reading handler is attached.
                                if (clDefaultAccel == null)
                                {
                                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: clDefaultAccel is null\n", LanletraSensorSupportFunc.fptrLog);
                                    status = ASL_STATUS.eSTATUS_FAILURE;
                                    break;
                                }
                                else
                                {
                                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: clDefaultAccel is not null\n", LanletraSensorSupportFunc.fptrLog);
                                    // ReportInterval is in milliseconds, so samples are requested
                                    // every 16 ms, about 62 per second (1000 / 16).
                                    clDefaultAccel.ReportInterval = 16;
                                    // From here on, each sample runs OnDefaultAccelReadingChanged
                                    // on whatever thread the sensor API uses, and that handler
                                    // takes syncLock.
                                    clDefaultAccel.ReadingChanged += new TypedEventHandler<Accelerometer, AccelerometerReadingChangedEventArgs>(OnDefaultAccelReadingChanged);
                                }
                            }
                            break;
                        }
                    case ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_SIMPLE_ORIENTATION:
                        {
                            // Same discovery flow as the default case, but no report interval is
                            // set, because events come per orientation change.
                            if (clSimpleOrientationAccel == null)
                            {
                                watcherSimpleOrientationAccel = DeviceInformation.CreateWatcher(SimpleOrientationSensor.GetDeviceSelector());
                                watcherSimpleOrientationAccel.Added += OnSimpleOrientationAccelAdded;
                                watcherSimpleOrientationAccel.Stopped += OnSimpleOrientationAccelStopped;
                                // The predicate turns true once OnSimpleOrientationAccelAdded has
                                // stored a non-null sensor. The field is checked again after the
                                // wait returns.
                                LanletraSensorSupportFunc.LanletraWaitForSensor(watcherSimpleOrientationAccel, () => clSimpleOrientationAccel != null);


                                if (clSimpleOrientationAccel == null)
                                {
                                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: clSimpleOrientationAccel is null\n", LanletraSensorSupportFunc.fptrLog);
                                    status = ASL_STATUS.eSTATUS_FAILURE;
                                    break;
                                }
                                else
                                {
                                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: clSimpleOrientationAccel is not null\n", LanletraSensorSupportFunc.fptrLog);
                                    // One subscription per successful enable, because this branch
                                    // is skipped while the field is non-null.
                                    clSimpleOrientationAccel.OrientationChanged += new TypedEventHandler<SimpleOrientationSensor, SimpleOrientationSensorOrientationChangedEventArgs>(OnSimpleOrientationAccelReadingChanged);
                                }
                            }
                            break;
                        }
                    case ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_RAW:
                        {
                            // Skipped while the field is set, which prevents a second
                            // ReadingChanged subscription.
                            if (clRawCustomAccel == null)
                            {
                                // The selector is built from the vendor GUID, so only custom
                                // sensors of that type reach OnRawCustomAccelAdded.
                                strRawCustomAccelSelector = CustomSensor.GetDeviceSelector(sGUIDRawCustomAccelDeviceVendorDefinedTypeID);
                                watcherRawCustomAccel = DeviceInformation.CreateWatcher(strRawCustomAccelSelector);
                                watcherRawCustomAccel.Added += OnRawCustomAccelAdded;
                                watcherRawCustomAccel.Stopped += OnRawCustomAccelStopped;
                                // Waits on the field that OnRawCustomAccelAdded assigns. The null
                                // check below decides success or failure.
                                LanletraSensorSupportFunc.LanletraWaitForSensor(watcherRawCustomAccel, () => clRawCustomAccel != null);


                                if (clRawCustomAccel == null)
                                {
                                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: clRawCustomAccel is null\n", LanletraSensorSupportFunc.fptrLog);
                                    status = ASL_STATUS.eSTATUS_FAILURE;
                                    break;
                                }
                                else
                                {
                                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: clRawCustomAccel is not null\n", LanletraSensorSupportFunc.fptrLog);
                                    // Same 16 ms request as the default accelerometer, about 62
                                    // readings per second.
                                    clRawCustomAccel.ReportInterval = 16;
                                    clRawCustomAccel.ReadingChanged += new TypedEventHandler<CustomSensor, CustomSensorReadingChangedEventArgs>(OnRawCustomAccelReadingChanged);
                                }
                            }
                            break;
                        }
                    // Any other sub-index returns failure without touching any field or watcher.
                    default:
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel: SensorSubIdx Not supported\n", LanletraSensorSupportFunc.fptrLog);
                            status = ASL_STATUS.eSTATUS_FAILURE;
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                // Exceptions from creating a watcher, waiting or subscribing end here. Fields
                // already set before the throw, such as a new watcher, keep their values.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in LanletraEnableAccel : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
                status = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableAccel : Exit!\n", LanletraSensorSupportFunc.fptrLog);
            return (uint)status;
        }

        /// <summary>
        /// Native disable entry point with the same argument rules as enable. It returns success
        /// after teardown, and failure for an unknown sub-index or any caught exception.
        /// </summary>
        unsafe public static uint LanletraDisableAccel(void* pInArg)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableAccel: Entry!\n", LanletraSensorSupportFunc.fptrLog);

            ASL_ARG_IN* pRefArg_In = (ASL_ARG_IN*)pInArg;
            ASL_STATUS status = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableAccel: SensorSubIdx: " + pRefArg_In->uiSensorSubIdx + "\n", LanletraSensorSupportFunc.fptrLog);

            try
            {
                // Each case tears down only the named source; the other two keep running.
                switch ((ASL_SENSOR_ACCEL_IDX)(pRefArg_In->uiSensorSubIdx))
                {
                    case ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_DEFAULT:
                        {
                            // The sensor may already be null, if it was never found or a Stopped
                            // handler ran. Detaching its handler is then skipped, but the watcher
                            // is still stopped below.
                            if (clDefaultAccel != null)
                            {
                                clDefaultAccel.ReadingChanged -= OnDefaultAccelReadingChanged;
                                // A ReportInterval of zero asks the sensor to go back to its
                                // default interval.
                                clDefaultAccel.ReportInterval = 0;
                            }
                            // The watcher field is used without a null check. If enable never
                            // created it for this sub-index, this throws NullReferenceException
                            // and the catch returns failure.
                            watcherDefaultAccel.Added -= OnDefaultAccelAdded;
                            watcherDefaultAccel.Stopped -= OnDefaultAccelStopped;
                            // The handlers were removed first, so OnDefaultAccelStopped does not
                            // run for this Stop, and the field is cleared on the next line
                            // instead.
                            watcherDefaultAccel.Stop();
                            // Clearing the field makes the next enable run discovery again instead
                            // of taking the already-enabled branch.
                            clDefaultAccel = null;
                            break;
                        }
                    case ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_SIMPLE_ORIENTATION:
                        {
                            if (clSimpleOrientationAccel != null)
                            {
                                // The orientation sensor has no report interval to reset, so only
                                // the handler is detached.
                                clSimpleOrientationAccel.OrientationChanged -= OnSimpleOrientationAccelReadingChanged;
                            }
                            // As in the default case, a watcher that enable never created throws
                            // here, and the catch reports failure.
                            watcherSimpleOrientationAccel.Added -= OnSimpleOrientationAccelAdded;
                            watcherSimpleOrientationAccel.Stopped -= OnSimpleOrientationAccelStopped;
                            watcherSimpleOrientationAccel.Stop();
                            // Clearing the field lets the next enable for this sub-index create a
                            // new watcher.
                            clSimpleOrientationAccel = null;
                            break;
                        }
                    case ASL_SENSOR_ACCEL_IDX.eATTR_SENSOR_TYPE_ACCEL_RAW:
                        {
                            if (clRawCustomAccel != null)
                            {
                                // Detached before the watcher stops, so no further raw samples
                                // reach the callback through this subscription.
                                clRawCustomAccel.ReadingChanged -= OnRawCustomAccelReadingChanged;
                                clRawCustomAccel.ReportInterval = 0;
                            }
                            // Handlers come off before Stop, so OnRawCustomAccelStopped is not
                            // invoked by this call. A watcher that was never created throws here
                            // and leads to failure.
                            watcherRawCustomAccel.Added -= OnRawCustomAccelAdded;
                            watcherRawCustomAccel.Stopped -= OnRawCustomAccelStopped;
                            watcherRawCustomAccel.Stop();
                            // Null field means the next enable runs discovery and subscription
                            // from the start.
                            clRawCustomAccel = null;
                            break;
                        }
                    // Unknown sub-index: failure is reported and no state changes.
                    default:
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableAccel: SensorSubIdx Not supported\n", LanletraSensorSupportFunc.fptrLog);
                            status = ASL_STATUS.eSTATUS_FAILURE;
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                // Any exception during teardown, including a null watcher, becomes
                // eSTATUS_FAILURE. Steps completed before the throw are not undone.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in LanletraDisableAccel : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
                status = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableAccel : Exit!\n", LanletraSensorSupportFunc.fptrLog);
            return (uint)status;
        }
    }
}
