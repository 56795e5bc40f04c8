/*
 * Connects a vendor-defined custom sensor, picked out by a fixed GUID, to a pointer-based callback
 * interface. LanletraEnableSRA builds a device selector from the GUID and creates a DeviceWatcher
 * whose Added handler resolves the CustomSensor into a shared static field. It then hands the
 * watcher to LanletraWaitForSensor with a condition on that field, sets a report interval and
 * subscribes to reading changes. Each reading event copies a fixed list of reading properties into
 * an ASL_SRADefaultData struct and passes pointers to it to cbFunOnEvent. LanletraDisableSRA
 * unsubscribes, stops the watcher and clears the field. All state is static, so one such sensor is
 * tracked per process.
 */
using System;

using Windows;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors;
using Windows.Devices.Sensors.Custom;
using Windows.Foundation;

namespace DalveMex
{
    class LanletraSensorSRA
    {
        /// <summary>
        /// Shared sensor handle, where null means not yet resolved or already released.
        /// OnDefaultSRAAdded sets it, OnDefaultSRAStopped and LanletraDisableSRA clear it, and
        /// LanletraEnableSRA only does its setup while it is null.
        /// </summary>
        static CustomSensor clDefaultSRA = null;
        /// <summary>
        /// Sensor type GUID handed to CustomSensor.GetDeviceSelector, so the watcher only reports
        /// devices of this vendor-defined type.
        /// </summary>
        static Guid sGUIDSRADeviceVendorDefinedTypeID = new Guid("78ebbf02-9b2d-49e6-92e6-09b6b9454e4f");

        /// <summary>
        /// Created in LanletraEnableSRA and used again in LanletraDisableSRA, which detaches the
        /// handlers from this same instance before stopping it.
        /// </summary>
        static DeviceWatcher watcherDefaultSRA;
        static String strSRASelector;
        /// <summary>
        /// Only the reading handler takes this lock, so its bodies run one at a time and each
        /// callback completes before the next reading is converted.
        /// </summary>
        static Object syncLock = new Object();

        /**
         * \fn  public static void OnDefaultSRAStopped(DeviceWatcher watcher, Object sraDefaultSensorDeviceObj)
         *
         * \brief   Callback function to handle Sensor Removed event
         */

        public static void OnDefaultSRAStopped(DeviceWatcher watcher, Object sraDefaultSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                // Dropping the handle when the watcher stops means the next LanletraEnableSRA call
                // sees null and builds a fresh watcher and subscription.
                clDefaultSRA = null;
            }
            catch (Exception e)
            {
                // Exceptions are logged, not rethrown, because this runs as a watcher event
                // handler with no caller to receive them.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultSRAStopped : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /**  
          * \fn  public static async void OnDefaultSRAAdded(DeviceWatcher watcher, DeviceInformation sraDefaultSensorDevice)
          *
          * \brief   Callback function to handle Sensor Added event
          */

        public static async void OnDefaultSRAAdded(DeviceWatcher watcher, DeviceInformation sraDefaultSensorDevice)
        {
            // Being async void, exceptions after the await have no awaiting caller, so this try is
            // the only place they are observed.
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAAdded : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                // This assignment is what the wait condition in LanletraEnableSRA watches for; the
                // null branch below covers a lookup that yields no sensor.
                clDefaultSRA = await CustomSensor.FromIdAsync(sraDefaultSensorDevice.Id);
                if (clDefaultSRA != null)
                {
                    // The returned reading is discarded here.
                    clDefaultSRA.GetCurrentReading();
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAAdded : clDefaultSRA is null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultSRAAdded : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAAdded : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /**
          * \fn  private static unsafe void OnDefaultSRAReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs sraData)
          *
          * \brief   Callback function to handle SRA Reading Changed event
          */

        private static unsafe void OnDefaultSRAReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs sraData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAReadingChanged : Entry! \n", LanletraSensorSupportFunc.fptrLog);

            // The lock is held across the callback, so a slow cbFunOnEvent delays every later
            // reading event.
            lock (syncLock)
            {
                try
                {
                    // These structs are locals whose addresses are passed out below, so those
                    // pointers stay valid only until this method returns and cbFunOnEvent must not
                    // keep them.
                    ASL_ARG_IN argIN = new ASL_ARG_IN();
                    ASL_ARG_OUT argOUT = new ASL_ARG_OUT();
                    ASL_SRADefaultData protoSRAValue = new ASL_SRADefaultData();

                    // Every value starts at zero, but the struct is only sent after all of them
                    // have been read, so the zeros never reach the callback.
                    UInt64 uiMp2Timestamp = 0;
                    float fX = 0;
                    float fY = 0;
                    float fZ = 0;
                    uint uiAngle = 0;
                    uint uiMode = 0;
                    uint uiOnTable = 0;
                    uint uiInBagReported = 0;
                    uint uiInBagActual = 0;
                    uint uiLidState = 0;
                    uint uiCalibStatus = 0;
                    int iRawX = 0;
                    int iRawY = 0;
                    int iRawZ = 0;
                    uint uiPickUpCount = 0;
                    uint uiStabilityTimer = 0;
                    uint uiPowerState = 0;
                    uint uiOutOfBagCounter = 0;
                    uint uiPacketNum = 0;
                    uint uiOTDSource = 0;
                    uint uiIOBSource = 0;
                    uint uiInTransportState = 0;
                    uint uiWkmpCount = 0;

                    // When the handle has been cleared, for example by LanletraDisableSRA racing
                    // with a late event, the reading is dropped and no callback is made.
                    if (clDefaultSRA != null)
                    {

                        CustomSensorReading readings = sraData.Reading;

                        // A missing key makes the Properties indexer throw, and a value that
                        // cannot be converted makes Convert throw. Either one aborts the whole
                        // reading in the catch below, so no partial struct is sent.
                        uiMp2Timestamp = Convert.ToUInt64(readings.Properties[LanletraSensorSupportFunc.CustomKey_Mp2Timestamp]);

                        // The key array is read by position. Index 0 is the angle, 1 the mode, 2
                        // to 4 are X, Y and Z as floats, 9 to 11 are raw signed values and 21 is
                        // the last. Reordering LanletraSensorSupportFunc.CustomKey would silently
                        // shift every field.
                        uiAngle = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[0]]);
                        uiMode = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[1]]);
                        fX = Convert.ToSingle(readings.Properties[LanletraSensorSupportFunc.CustomKey[2]]);
                        fY = Convert.ToSingle(readings.Properties[LanletraSensorSupportFunc.CustomKey[3]]);
                        fZ = Convert.ToSingle(readings.Properties[LanletraSensorSupportFunc.CustomKey[4]]);
                        uiOnTable = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[5]]);
                        uiInBagReported = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[6]]);
                        uiInBagActual = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[7]]);
                        uiLidState = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[8]]);
                        iRawX = Convert.ToInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[9]]);
                        iRawY = Convert.ToInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[10]]);
                        iRawZ = Convert.ToInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[11]]);
                        uiCalibStatus = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[12]]);
                        uiPickUpCount = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[13]]);
                        uiStabilityTimer = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[14]]);
                        uiPowerState = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[15]]);
                        uiOutOfBagCounter = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[16]]);
                        uiPacketNum = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[17]]);
                        uiOTDSource = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[18]]);
                        uiIOBSource = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[19]]);
                        uiInTransportState = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[20]]);
                        uiWkmpCount = Convert.ToUInt32(readings.Properties[LanletraSensorSupportFunc.CustomKey[21]]);

                        // Copying into the struct is a separate step from reading, so a conversion
                        // failure above leaves the struct untouched and unsent.
                        protoSRAValue.uiSRA_Default_Mp2Timestamp = uiMp2Timestamp;
                        protoSRAValue.fSRA_Default_X = fX;
                        protoSRAValue.fSRA_Default_Y = fY;
                        protoSRAValue.fSRA_Default_Z = fZ;
                        protoSRAValue.uiSRA_Default_Angle = uiAngle;
                        protoSRAValue.uiSRA_Default_Mode = uiMode;
                        protoSRAValue.uiSRA_Default_OnTable = uiOnTable;
                        protoSRAValue.uiSRA_Default_InBagReported = uiInBagReported;
                        protoSRAValue.uiSRA_Default_InBagActual = uiInBagActual;
                        protoSRAValue.uiSRA_Default_LidState = uiLidState;
                        protoSRAValue.uiSRA_Default_CalibStatus = uiCalibStatus;
                        protoSRAValue.iSRA_Default_RawX = iRawX;
                        protoSRAValue.iSRA_Default_RawY = iRawY;
                        protoSRAValue.iSRA_Default_RawZ = iRawZ;
                        protoSRAValue.uiSRA_Default_PickUpCount = uiPickUpCount;
                        protoSRAValue.uiSRA_Default_StabilityTimer = uiStabilityTimer;
                        protoSRAValue.uiSRA_Default_PowerState = uiPowerState;
                        protoSRAValue.uiSRA_Default_OutOfBagCounter = uiOutOfBagCounter;
                        protoSRAValue.uiSRA_Default_PacketNum = uiPacketNum;
                        protoSRAValue.uiSRA_Default_OTDSource = uiOTDSource;
                        protoSRAValue.uiSRA_Default_IOBSource = uiIOBSource;
                        protoSRAValue.uiSRA_Default_InTransportState = uiInTransportState;
                        protoSRAValue.uiSRA_Default_WkmpCount = uiWkmpCount;

                        // The receiver uses the sensor index and the sub-index to decide how to
                        // interpret the untyped buffer that follows.
                        argIN.uiSensorIdx = (uint)SENSOR_TYPE.eSENSOR_TYPE_SRA;
                        argIN.uiSensorSubIdx = (uint)ASL_SUB_INDEX_SRA.eSUB_SRA_DEFAULT;
                        argOUT.uiBufferData = &protoSRAValue;
                        // sizeof on an unmanaged struct in an unsafe context gives its byte size,
                        // which tells the receiver how much of the buffer is valid.
                        argOUT.uiLength = (uint)sizeof(ASL_SRADefaultData);
                        // The call is synchronous, so the stack-allocated argIN, argOUT and
                        // protoSRAValue remain live for its whole duration.
                        LanletraSensorSupportFunc.cbFunOnEvent(&argIN, &argOUT);
                        LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAReadingChanged: Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                    }
                    // The finally block still runs on this return and on the one in the catch, so
                    // the Exit message is logged on every path.
                    return;
                }
                catch (Exception e)
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAReadingChanged : Exception - " + e + "\n", LanletraSensorSupportFunc.fptrLog);
                    return;
                }
                finally
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultSRAReadingChanged : Exit! \n", LanletraSensorSupportFunc.fptrLog);
                }
            }
        }

        /**
          * \fn  public static unsafe uint LanletraEnableSRA(void* pInArg)
          *
          * \brief   Enable SRA Vendor defined sensor
          */

        public static unsafe uint LanletraEnableSRA(void* pInArg)
        {
            // pIN is dereferenced for logging before the try block, so pInArg must point to a
            // valid ASL_ARG_IN.
            ASL_ARG_IN* pIN = null;
            pIN = (ASL_ARG_IN*)pInArg;

            ASL_STATUS retStatus = ASL_STATUS.eSTATUS_SUCCESS;

            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableSRA: Entry!\n", LanletraSensorSupportFunc.fptrLog);
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableSRA: SensorSubIdx: " + pIN->uiSensorSubIdx + "\n", LanletraSensorSupportFunc.fptrLog);

            try
            {
                // Only the default sub-index is handled; any other value returns failure without
                // touching the watcher or the sensor.
                if (pIN->uiSensorSubIdx == (uint)ASL_SUB_INDEX_SRA.eSUB_SRA_DEFAULT)
                {
                    // When a handle already exists, nothing is done and success is returned, so a
                    // repeated enable adds no second ReadingChanged subscription.
                    if (LanletraSensorSRA.clDefaultSRA == null)
                    {
                        strSRASelector = CustomSensor.GetDeviceSelector(LanletraSensorSRA.sGUIDSRADeviceVendorDefinedTypeID);
                        watcherDefaultSRA = DeviceInformation.CreateWatcher(strSRASelector);
                        // The handlers are attached before the wait, so the Added event can fill
                        // clDefaultSRA while LanletraWaitForSensor checks the condition.
                        watcherDefaultSRA.Added += (OnDefaultSRAAdded);
                        watcherDefaultSRA.Stopped += (OnDefaultSRAStopped);
                        // The lambda reads the static field on each check, so it sees the value
                        // written by OnDefaultSRAAdded on another thread.
                        LanletraSensorSupportFunc.LanletraWaitForSensor(watcherDefaultSRA, () => LanletraSensorSRA.clDefaultSRA != null);


                        // After the wait the field is checked again. If it is still null, failure
                        // is returned while the watcher and its handlers stay attached until
                        // LanletraDisableSRA runs.
                        if (LanletraSensorSRA.clDefaultSRA == null)
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableSRA: clDefaultSRA is null\n", LanletraSensorSupportFunc.fptrLog);
                            retStatus = ASL_STATUS.eSTATUS_FAILURE;
                        }
                        else
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableSRA: clDefaultSRA is not null\n", LanletraSensorSupportFunc.fptrLog);
                            // CustomSensor.ReportInterval is in milliseconds, so 16 asks for
                            // roughly 62 readings per second. It is set before subscribing, so the
                            // first events already use it.
                            LanletraSensorSRA.clDefaultSRA.ReportInterval = 16;
                            LanletraSensorSRA.clDefaultSRA.ReadingChanged += (OnDefaultSRAReadingChanged);
                        }
                    }
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableSRA: SensorSubIdx Not supported\n", LanletraSensorSupportFunc.fptrLog);
                    retStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in LanletraEnableSRA : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
                retStatus = ASL_STATUS.eSTATUS_FAILURE;
            }

            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableSRA : Exit!\n", LanletraSensorSupportFunc.fptrLog);

            return ((uint)retStatus);
        }

        /**
          * \fn  public static unsafe uint LanletraDisableSRA(void* pInArg)
          *
          * \brief   Disable SRA Vendor defined sensor
          */

        public static unsafe uint LanletraDisableSRA(void* pInArg)
        {
            ASL_ARG_IN* pIN = null;
            pIN = (ASL_ARG_IN*)pInArg;

            ASL_STATUS retStatus = ASL_STATUS.eSTATUS_SUCCESS;

            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableSRA: Entry!\n", LanletraSensorSupportFunc.fptrLog);
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableSRA: SensorSubIdx: " + pIN->uiSensorSubIdx + "\n", LanletraSensorSupportFunc.fptrLog);

            try
            {
                // Any sub-index other than the default is rejected the same way as in
                // LanletraEnableSRA.
                if (pIN->uiSensorSubIdx == (uint)ASL_SUB_INDEX_SRA.eSUB_SRA_DEFAULT)
                {
                    // The sensor may already be null if resolution failed or the watcher stopped.
                    // Setting ReportInterval to 0 returns the sensor to its default interval.
                    if (LanletraSensorSRA.clDefaultSRA != null)
                    {
                        LanletraSensorSRA.clDefaultSRA.ReadingChanged -= (OnDefaultSRAReadingChanged);
                        LanletraSensorSRA.clDefaultSRA.ReportInterval = 0;
                    }
                    // If LanletraEnableSRA never created a watcher, this dereference throws and
                    // the catch turns it into a failure status.
                    watcherDefaultSRA.Added -= (OnDefaultSRAAdded);
                    watcherDefaultSRA.Stopped -= (OnDefaultSRAStopped);
                    // The Stopped handler is removed before Stop is called, so OnDefaultSRAStopped
                    // does not run for this stop and the handle is cleared directly on the next
                    // line.
                    watcherDefaultSRA.Stop();
                    LanletraSensorSRA.clDefaultSRA = null;
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableSRA: SensorSubIdx Not supported\n", LanletraSensorSupportFunc.fptrLog);
                    retStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception e)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in LanletraDisableSRA : " + e + "\n", LanletraSensorSupportFunc.fptrLog);
                retStatus = ASL_STATUS.eSTATUS_FAILURE;
            }

            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableSRA : Exit!\n", LanletraSensorSupportFunc.fptrLog);

            // The status enum is returned as a uint, matching the return type of LanletraEnableSRA
            // for the pointer-based caller.
            return ((uint)retStatus);
        }
    }
}
