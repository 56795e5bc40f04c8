/*
 * Connects the platform's default gyrometer to a native-style caller through raw pointers. An
 * enable call with the default sub-index builds a device watcher and hooks the Added and Stopped
 * handlers. It then passes the watcher and a condition on the shared static sensor to
 * LanletraWaitForSensor. Once a sensor exists, it is set to report about every 16 ms and its
 * readings go to OnDefaultGyroReadingChanged, which rounds each one, packs it into a struct and
 * passes it by pointer to cbFunOnEvent. The disable call unhooks everything, stops the watcher and
 * clears the sensor so that a later enable starts over.
 */
using System;
using System.Threading;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors;
using static DalveMex.LanletraSensorSupportFunc;

namespace DalveMex
{
    class LanletraSensorGyro
    {
        /// <summary>
        /// The sensor instance shared by every handler. Null means no device is bound: enable then
        /// builds a new watcher, and readings that arrive are ignored.
        /// </summary>
        private static Gyrometer clDefaultGyro = null;                      // Default Gyrometer Sensor class
        /// <summary>
        /// Serializes OnDefaultGyroReadingChanged so only one reading at a time fills and sends the
        /// callback buffers. This lock is separate from the one in the Gyro2 class.
        /// </summary>
        private static object syncLock = new object();
        /// <summary>
        /// Kept between enable and disable so that disable can unhook the same handlers and stop
        /// the watcher that enable created.
        /// </summary>
        private static DeviceWatcher watcherDefaultGyro;

        public static void OnDefaultGyroStopped(DeviceWatcher watcher, object gyroDefaultSensorDeviceObj)
        {
            // When the device is unplugged, clDefault* is null. This avoids access to memory out of range in function OnDefaultGyroReadingChanged
            try
            {
                LanletraLogDebugMessage("OnDefaultGyroStopped : Entry! \n", fptrLog);

                clDefaultGyro = null;
            }
            catch (Exception ee)
            {
                LanletraLogDebugMessage("Exception in OnDefaultGyroStopped : " + ee + "\n", fptrLog);
            }

            LanletraLogDebugMessage("OnDefaultGyroStopped : Exit! \n", fptrLog);
        }

        /// <summary>
        /// Runs as async void from the watcher's Added event, and nothing awaits it, so any failure
        /// must be caught here. The sensor is stored as soon as FromIdAsync completes, which is
        /// what the wait condition in LanletraEnableGyro checks for.
        /// </summary>
        public static async void OnDefaultGyroAdded(DeviceWatcher watcher, DeviceInformation gyroDefaultSensorDevice)
        {
            LanletraLogDebugMessage("OnDefaultAGyroAdded : Entry! \n", fptrLog);
                try
                {
                    // We have to wait for the device to be available.
                    clDefaultGyro = await Gyrometer.FromIdAsync(gyroDefaultSensorDevice.Id);
                    if (clDefaultGyro != null)
                    {
                        // The returned reading is discarded; values reach the caller only through
                        // ReadingChanged.
                        clDefaultGyro.GetCurrentReading();
                    }
                    else
                    {
                        LanletraLogDebugMessage("OnDefaultAGyroAdded : clDefaultGyro is null\n", fptrLog);
                    }
                }
                catch (Exception e)
                {
                    LanletraLogDebugMessage("Exception in OnDefaultAGyroAdded : " + e + "\n", fptrLog);
                }

            LanletraLogDebugMessage("OnDefaultAGyroAdded : Exit! \n", fptrLog);
        }

        /// <summary>
        /// Raised by the sensor at the report interval. syncLock is taken before the try and
        /// released in the finally, so it is freed whether the callback succeeds or throws.
        /// </summary>
        unsafe private static void OnDefaultGyroReadingChanged(Gyrometer sender, GyrometerReadingChangedEventArgs gyroData)
        {
            LanletraLogDebugMessage("OnDefaultGyroReadingChanged : Entry! \n", fptrLog);
            Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN InArg = new ASL_ARG_IN();
                ASL_ARG_OUT OutArg = new ASL_ARG_OUT();
                ASL_GyroDefaultData GyroDefaultData = new ASL_GyroDefaultData();
                float fTempGyro_Default_X = 0.0f;
                float fTempGyro_Default_Y = 0.0f;
                float fTempGyro_Default_Z = 0.0f;

                // Checked again here because OnDefaultGyroStopped or LanletraDisableGyro may have
                // cleared the sensor after this event was raised. In that case the reading is
                // dropped and no callback is made.
                if (clDefaultGyro != null)
                {
                    // Sensor data -> X, Y, Z
                    fTempGyro_Default_X = (float)(System.Math.Round(gyroData.Reading.AngularVelocityX, 5));
                    fTempGyro_Default_Y = (float)System.Math.Round(gyroData.Reading.AngularVelocityY, 5);
                    fTempGyro_Default_Z = (float)System.Math.Round(gyroData.Reading.AngularVelocityZ, 5);

                    GyroDefaultData.fGyro_Default_X = fTempGyro_Default_X;
                    GyroDefaultData.fGyro_Default_Y = fTempGyro_Default_Y;
                    GyroDefaultData.fGyro_Default_Z = fTempGyro_Default_Z;

                    // Tags the buffer with a sensor index and sub-index so the receiver knows
                    // which struct layout uiBufferData points to.
                    InArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_GYRO_SENSOR;
                    InArg.uiSensorSubIdx = (uint)ASL_SUB_INDEX_GYRO.eSUB_GYRO_DEFAULT;

                    // The data struct and both argument structs live on this method's stack, so
                    // the pointers are valid only until cbFunOnEvent returns. The receiver must
                    // copy the data, not keep the pointer; uiLength is the struct size in bytes.
                    OutArg.uiBufferData = &GyroDefaultData;
                    OutArg.uiLength = (uint)sizeof(ASL_GyroDefaultData);
                    cbFunOnEvent(&InArg, &OutArg);                   // CallBack   
                    LanletraLogDebugMessage("OnDefaultGyroReadingChanged: Callback Done.\n", fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraLogDebugMessage("OnDefaultGyroReadingChanged : Exception - " + e + "\n", fptrLog);
            }
            finally
            {
                LanletraLogDebugMessage("OnDefaultGyroReadingChanged : Exit! \n", fptrLog);
                Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Reads the sub-index from the caller's ASL_ARG_IN and handles only the default one; any
        /// other value returns failure. The ASL_STATUS result is returned as a uint, and exceptions
        /// are logged and turned into failure rather than passed to the caller.
        /// </summary>
        unsafe public static uint LanletraEnableGyro(void* pInArg)
        {
            ASL_ARG_IN* InArg = (ASL_ARG_IN*)pInArg;
            ASL_STATUS retStatus = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraLogDebugMessage("LanletraEnableGyro: Entry!\n", fptrLog);
            LanletraLogDebugMessage("LanletraEnableGyro: SensorSubIdx: " + InArg->uiSensorSubIdx + "\n", fptrLog);

            try
            {
                if (InArg->uiSensorSubIdx == (uint)ASL_SUB_INDEX_GYRO.eSUB_GYRO_DEFAULT) // DEFAULT GYRO
                {
                    // If a sensor is already bound, nothing is done and success is returned, so
                    // repeated enables never add a second watcher or ReadingChanged handler.
                    if (clDefaultGyro == null)
                    {
                        watcherDefaultGyro = DeviceInformation.CreateWatcher(Gyrometer.GetDeviceSelector());
                        watcherDefaultGyro.Added += OnDefaultGyroAdded;
                        watcherDefaultGyro.Stopped += OnDefaultGyroStopped;

                        // Receives the watcher and a condition that turns true once
                        // OnDefaultGyroAdded has stored the sensor. The null check after it
                        // handles a return with no sensor.
                        LanletraWaitForSensor(watcherDefaultGyro, () => clDefaultGyro != null);

                        if (clDefaultGyro != null)
                        {
                            LanletraLogDebugMessage("LanletraEnableGyro: clDefaultGyro is not null\n", fptrLog);
                            // ReportInterval is in milliseconds, so 16 requests roughly 60
                            // readings per second. The handler is attached only after the interval
                            // is set.
                            clDefaultGyro.ReportInterval = 16;
                            clDefaultGyro.ReadingChanged += OnDefaultGyroReadingChanged;
                        }
                        else
                        {
                            LanletraLogDebugMessage("LanletraEnableGyro: clDefaultGyro is null\n", fptrLog);
                            retStatus = ASL_STATUS.eSTATUS_FAILURE;
                        }
                    }
                }
                else
                {
                    LanletraLogDebugMessage("LanletraEnableGyro: SensorSubIdx Not supported\n", fptrLog);
                    retStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception e)
            {
                LanletraLogDebugMessage("Exception in LanletraEnableGyro : " + e + "\n", fptrLog);
                retStatus = ASL_STATUS.eSTATUS_FAILURE;
            }

            LanletraLogDebugMessage("LanletraEnableGyro : Exit!\n", fptrLog);
            return (uint)retStatus;
        }

        /// <summary>
        /// Undoes LanletraEnableGyro for the default sub-index; any other sub-index returns
        /// failure.
        /// </summary>
        unsafe public static uint LanletraDisableGyro(void* pInArg)
        {
            ASL_ARG_IN* InArg = (ASL_ARG_IN*)pInArg;
            ASL_STATUS retStatus = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraLogDebugMessage("LanletraDisableGyro: Entry!\n", fptrLog);
            LanletraLogDebugMessage("LanletraDisableGyro: SensorSubIdx: " + InArg->uiSensorSubIdx + "\n", fptrLog);

            try
            {
                if (InArg->uiSensorSubIdx == (uint)ASL_SUB_INDEX_GYRO.eSUB_GYRO_DEFAULT) // DEFAULT GYRO
                {
                    // While the sensor is still referenced, the handler is removed and the
                    // interval is reset to 0, which returns it to the sensor's default.
                    if (clDefaultGyro != null)
                    {
                        clDefaultGyro.ReadingChanged -= OnDefaultGyroReadingChanged;
                        clDefaultGyro.ReportInterval = 0;
                    }
                    // The watcher handlers are removed before Stop, so the Stopped event that
                    // stopping raises does not reach OnDefaultGyroStopped. The field is then
                    // cleared directly.
                    watcherDefaultGyro.Added -= OnDefaultGyroAdded;
                    watcherDefaultGyro.Stopped -= OnDefaultGyroStopped;
                    watcherDefaultGyro.Stop();
                    clDefaultGyro = null;
                }
                else
                {
                    LanletraLogDebugMessage("LanletraDisableGyro: SensorSubIdx Not supported\n", fptrLog);
                    retStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception e)
            {
                LanletraLogDebugMessage("Exception in LanletraDisableGyro : " + e + "\n", fptrLog);
                retStatus = ASL_STATUS.eSTATUS_FAILURE;
            }

            LanletraLogDebugMessage("LanletraDisableGyro : Exit!\n", fptrLog);
            return (uint)retStatus;
        }

    }
}
