/*
 * Connects one proximity sensor and four vendor-defined custom sensors to a callback interface,
 * one category per sub index 0 to 4. LanletraEnablePRX creates a DeviceWatcher for the requested
 * category. The watcher's Added handler opens the sensor into a static field, and
 * LanletraEnablePRX waits for that field and then subscribes a ReadingChanged handler. Each
 * ReadingChanged handler converts the reading's properties into an unmanaged ASL_ struct, keeps a
 * static copy for some categories, and passes a pointer to a copy to
 * LanletraSensorSupportFunc.cbFunOnEvent. LanletraGetDataPRX copies the stored recorder, face-info
 * or gesture-posture struct into a caller buffer, and LanletraDisablePRX detaches the handlers and
 * stops the watcher. The reading handlers and LanletraGetDataPRX share syncLock, so a copy never
 * sees a half-filled struct.
 */
namespace DalveMex
{
    using System;
    using System.Collections.Generic;
    using Windows.Devices.Enumeration;
    using Windows.Devices.Sensors;
    using Windows.Devices.Sensors.Custom;
    using System.Runtime.InteropServices;

    /// <summary>
    /// All state is static, so the whole process has one sensor, one watcher and one stored reading
    /// per category. Enabling a category again while its sensor field is set does nothing.
    /// </summary>
    internal class LanletraSensorProximity
    {
        /// <summary>
        /// Set by OnDefaultPRXSensorAdded, and cleared by LanletraDisablePRX or the watcher's
        /// Stopped handler. LanletraEnablePRX and the reading handler both treat null as not
        /// connected.
        /// </summary>
        private static ProximitySensor clDefaultPRX = null;
        /// <summary>
        /// Recreated by every enable that finds clDefaultPRX null. LanletraDisablePRX dereferences
        /// it without a null check, so disabling this category when no watcher was ever created
        /// throws, and the catch there reports failure.
        /// </summary>
        private static DeviceWatcher watcherDefaultPRX;

        /// <summary>
        /// The four custom categories repeat one pattern: sensor, watcher, vendor-defined type id
        /// and selector. The sensor is opened asynchronously from the watcher's Added handler.
        /// </summary>
        private static CustomSensor clCustomDefaultPRX = null;
        private static DeviceWatcher watcherCustomDefaultPRX;
        /// <summary>
        /// Type id handed to CustomSensor.GetDeviceSelector, so the watcher only enumerates custom
        /// sensors of this vendor-defined type.
        /// </summary>
        private static Guid sGUIDCustomDefaultPRXVendorDefinedTypeID = new Guid(0xD61DE976, 0xC666, 0x4649, 0x98, 0x95, 0xEE, 0x1B, 0x7A, 0x6C, 0x8E, 0x1E);
        /// <summary>
        /// Built from the type id at enable time; its only use is the CreateWatcher call that
        /// follows.
        /// </summary>
        private static string strCustomDefaultPRXSelector;

        /// <summary>
        /// Recorder category. Its readings fill sPRXRecorderData, which LanletraGetDataPRX can
        /// return.
        /// </summary>
        private static CustomSensor clCustomRecorderPRX = null;
        private static DeviceWatcher watcherCustomRecorderPRX;
        private static Guid sGUIDCustomRecorderPRXVendorDefinedTypeID = new Guid(0xACDAABA, 0x30AC, 0x4521, 0xBF, 0xBD, 0xBE, 0x08, 0xE1, 0x65, 0x30, 0x41);
        private static string strCustomRecorderPRXSelector;

        /// <summary>
        /// Face-info category. Its readings fill sPRXFaceInformation, which LanletraGetDataPRX can
        /// return.
        /// </summary>
        private static CustomSensor clCustomFaceInfoPRX = null;
        private static DeviceWatcher watcherCustomFaceInfoPRX;
        private static Guid sGUIDCustomFaceInfoPRXVendorDefinedTypeID = new Guid(0x9F3A7C72, 0x2030, 0x4354, 0xB6, 0x4C, 0xC5, 0x30, 0xC6, 0x9C, 0x4B, 0x88);
        private static string strCustomFaceInfoPRXSelector;

        /// <summary>
        /// Gesture-posture category. Its readings fill sPRXGesturePostureInfo, which
        /// LanletraGetDataPRX can return.
        /// </summary>
        private static CustomSensor clCustomGesturePosturePRX = null;
        private static DeviceWatcher watcherCustomGesturePosturePRX;
        private static Guid sGUIDCustomGesturePosturePRXVendorDefinedTypeID = new Guid(0x830559BA, 0x8D49, 0x4B3F, 0xA9, 0xF6, 0xDF, 0x1E, 0x3B, 0xA1, 0x40, 0x3A);
        private static string strCustomGesturePosturePRXSelector;
        /// <summary>
        /// Held by every ReadingChanged handler for its whole body and by LanletraGetDataPRX around
        /// its copy, so the static data structs are written and read by one caller at a time.
        /// Enable and disable do not take it. Monitor is reentrant, so a thread already holding it
        /// can enter again.
        /// </summary>
        private static object syncLock = new object();


        //PRXRecorder
        private static ASL_PRXRecorderData sPRXRecorderData;
        //PRXFaceInfo
        private static ASL_PRXFaceInfo sPRXFaceInformation;
        //PRXGesturePostureInfo
        private static ASL_PRXGesturePostureInfo sPRXGesturePostureInfo;

        //PRXDefaultData
        private static ASL_PRXDefaultData sPRXDefaultInfo;

        /// <summary>
        /// Device property key requested together with the face keys. A value above 1 switches the
        /// default reading handler from the single-face keys to the multi-face keys.
        /// </summary>
        public static string devKey_DetectablePersonCount = "{d4247382-969d-4f24-bb14-fb9671870bbf} 83";

        /// <summary>
        /// Index 0 is read as the detected-person count. Indices 1 to 8 are read, in that order,
        /// into person id, distance, attention, head roll, yaw, pitch, azimuth and altitude. In
        /// this set each key yields one scalar value.
        /// </summary>
        public static string[] pKey_SingleFace = new string[9] { "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 90",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 91",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 92",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 93",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 94",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 95",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 96",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 97",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 98"}; /*0,...,8*/


        /// <summary>
        /// Same index layout as pKey_SingleFace. Here indices 1 to 8 are read as arrays with one
        /// element per person, while index 0 is still converted as a single count.
        /// </summary>
        public static string[] pKey_MultiFace = new string[9] { "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 210",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 211",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 212",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 213",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 214",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 215",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 216",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 217",
                                                                 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 218"};

        /// <summary>
        /// Watcher Stopped handler; its only effect is clearing the sensor field.
        /// LanletraDisablePRX removes this handler before calling Stop, so it only acts when the
        /// watcher stops while still subscribed.
        /// </summary>
        public static void OnDefaultPRXStopped(DeviceWatcher watcher, object prxDefaultSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);

                clDefaultPRX = null;// Resetting PRXSensor object to null
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultPRXStopped : " + ex + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Watcher Added handler for the default category. It opens the sensor synchronously with
        /// ProximitySensor.FromId and stores it, and that stored value is what LanletraEnablePRX
        /// waits on. Every Added event assigns the field, even when FromId returns null, so the
        /// last device reported decides its value.
        /// </summary>
        public static void OnDefaultPRXSensorAdded(DeviceWatcher watcher, DeviceInformation prxDefaultSensorDevice)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXSensorAdded : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            try
            {
                // If FromId throws, the assignment does not happen and the field keeps its
                // previous value.
                clDefaultPRX = ProximitySensor.FromId(prxDefaultSensorDevice.Id);

                if (clDefaultPRX != null)
                {
                    clDefaultPRX.GetCurrentReading();       // this is important to start the sensor
                }
                else {
                    // A null result stays in the field, so the waiting enable call sees no sensor
                    // and reports failure.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXSensorAdded: clDefaultPRX is Null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                // Only the fact of the exception is logged, not its text.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultPRXSensorAdded\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXSensorAdded : Exit!\n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// ReadingChanged handler for the default sensor. The detect flag and distance come from
        /// the event's reading, while per-person face data comes from device properties queried
        /// again on every reading. The result is kept in sPRXDefaultInfo, and a stack copy is
        /// passed to cbFunOnEvent.
        /// </summary>
        unsafe private static void OnDefaultPRXReadingChanged(ProximitySensor sender, ProximitySensorReadingChangedEventArgs prxData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXReadingChanged : Entry!\n", LanletraSensorSupportFunc.fptrLog);

            // Taken before the try and released in finally, so the lock is freed even when the
            // property query or a conversion throws.
            System.Threading.Monitor.Enter(syncLock);
            try
            {
                // Fresh argument structs per reading. Only the members set below are filled, and
                // the rest stay zero.
                ASL_ARG_OUT stOutArg = new ASL_ARG_OUT();
                ASL_ARG_IN stInArg = new ASL_ARG_IN();

                ASL_PRXDefaultData stPRXOutputdata = new ASL_PRXDefaultData();

                // Re-checked inside the lock. Once disable or a Stopped handler has cleared the
                // field, a reading already in flight is dropped without a callback.
                if (clDefaultPRX != null)
                {
                    // The boolean is flattened to 1 or 0 for the unmanaged struct.
                    sPRXDefaultInfo.uiPRX_Default_Detect   = prxData.Reading.IsDetected ? 1u : 0u;
                    // DistanceInMillimeters is nullable, and a reading without a distance yields
                    // 0.
                    sPRXDefaultInfo.uiPRX_Default_Distance = prxData.Reading.DistanceInMillimeters ?? 0;

                    /* Persons in front of the device, from its properties: single face keys, or multi face keys (one value per person) when it detects more than one person */
                    List<string> lstKeys = new List<string>(pKey_SingleFace);
                    // All 19 keys are requested (9 single, 9 multi and the person count), because
                    // which face set applies is only known once the count is read.
                    lstKeys.AddRange(pKey_MultiFace);
                    lstKeys.Add(devKey_DetectablePersonCount);
                    // Blocks this handler, while it holds syncLock, until the asynchronous
                    // property query completes. Any exception from the query or from the lookups
                    // below lands in the catch, and the reading is skipped without a callback.
                    IReadOnlyDictionary<string, object> devProperties = DeviceInformation.CreateFromIdAsync(sender.DeviceId, lstKeys).GetAwaiter().GetResult().Properties;
                    // Example: a person count of 2 selects the multi-face keys, and a count of 0
                    // or 1 selects the single-face keys. Convert.ToUInt32 turns a null property
                    // value into 0, which selects single mode.
                    bool bMultiFace = Convert.ToUInt32(devProperties[devKey_DetectablePersonCount]) > 1;
                    string[] pKey_Face = bMultiFace ? pKey_MultiFace : pKey_SingleFace;
                    // In multi mode each key holds an array, and iPerson picks its element. In
                    // single mode the scalar is returned and iPerson is ignored.
                    object FaceValue(int iKey, int iPerson) => bMultiFace ? ((Array)devProperties[pKey_Face[iKey]]).GetValue(iPerson) : devProperties[pKey_Face[iKey]];

                    // Reset to all zeros before refilling, so slots written by an earlier reading
                    // with more persons do not carry over.
                    sPRXDefaultInfo.sPRX_Default_FaceInfo = new ASL_PRXDefaultFaceInfo();
                    // The count comes from key index 0 of the chosen set, not from the
                    // person-count key used to choose that set.
                    sPRXDefaultInfo.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_DetectedPersonsCount = Convert.ToUInt32(devProperties[pKey_Face[0]]);
                    // Bounded by both the count and 5, so no slot past index 4 is written.
                    // Example: count 3 fills slots 0 to 2, and count 7 fills 0 to 4 and drops the
                    // rest. In single mode with count 2, both slots receive the same scalars
                    // because iPerson is ignored. Count 0 writes nothing.
                    for (int i = 0; i < sPRXDefaultInfo.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_DetectedPersonsCount && i < 5; i++)
                    {
                        // Key indices 1 to 8 map to the eight per-person fields in this fixed
                        // order. A null value converts to 0, while an out-of-range or non-numeric
                        // value throws and ends this reading in the catch.
                        sPRXDefaultInfo.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_PersonId[i]    = Convert.ToUInt32(FaceValue(1, i));
                        sPRXDefaultInfo.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_Distance[i]    = Convert.ToUInt32(FaceValue(2, i));
                        sPRXDefaultInfo.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_AttenDetect[i] = Convert.ToUInt32(FaceValue(3, i));
                        sPRXDefaultInfo.sPRX_Default_FaceInfo.fPRX_Default_FaceInfo_HeadRoll[i]     = Convert.ToSingle(FaceValue(4, i));
                        sPRXDefaultInfo.sPRX_Default_FaceInfo.fPRX_Default_FaceInfo_HeadYaw[i]      = Convert.ToSingle(FaceValue(5, i));
                        sPRXDefaultInfo.sPRX_Default_FaceInfo.fPRX_Default_FaceInfo_HeadPitch[i]    = Convert.ToSingle(FaceValue(6, i));
                        sPRXDefaultInfo.sPRX_Default_FaceInfo.fPRX_Default_FaceInfo_HeadAzimuth[i]  = Convert.ToSingle(FaceValue(7, i));
                        sPRXDefaultInfo.sPRX_Default_FaceInfo.fPRX_Default_FaceInfo_HeadAltitude[i] = Convert.ToSingle(FaceValue(8, i));
                    }
                    /* Attention of the first person */
                    sPRXDefaultInfo.uiPRX_Default_AttnDetect = sPRXDefaultInfo.sPRX_Default_FaceInfo.uiPRX_Default_FaceInfo_AttenDetect[0];

                    // Struct assignment copies the whole value into a local, so the pointer passed
                    // below refers to this stack copy and not to the static field.
                    stPRXOutputdata = sPRXDefaultInfo;

                    // The in-argument names the sensor and the category, so the receiver knows how
                    // to read the buffer. The out-argument carries the buffer's address and its
                    // byte size.
                    stInArg.uiSensorIdx = (uint)ASL_INT_SENSOR_IDX.ASL_INT_PRX;
                    stInArg.uiSensorSubIdx = (uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_DEFAULT;
                    // Address of a local, valid only until this handler returns. The receiver of
                    // cbFunOnEvent has to copy whatever it needs during the call.
                    stOutArg.uiBufferData = &stPRXOutputdata;
                    stOutArg.uiLength = (uint)sizeof(ASL_PRXDefaultData);
                    // Called while syncLock is still held. A LanletraGetDataPRX call from another
                    // thread waits until this callback returns, while one from inside the callback
                    // on the same thread re-enters the monitor.
                    LanletraSensorSupportFunc.cbFunOnEvent(&stInArg, &stOutArg);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXReadingChanged : Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other reading handlers, this one logs the exception text.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXReadingChanged : Exception - " + ex + "\n", LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultPRXReadingChanged : Exit!\n", LanletraSensorSupportFunc.fptrLog);
                System.Threading.Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Stopped handler for the custom default category, with the same role as
        /// OnDefaultPRXStopped.
        /// </summary>
        public static void OnCustomDefaultPRXStopped(DeviceWatcher watcher, object prxCustomSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);

                clCustomDefaultPRX = null;// Resetting PRXSensor object to null

            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnCustomDefaultPRXStopped : " + ex + "\n", LanletraSensorSupportFunc.fptrLog);
            }

            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }
        /// <summary>
        /// Declared async void, so the watcher cannot await it. The field is assigned only after
        /// FromIdAsync completes, and LanletraEnablePRX detects this through the condition it
        /// passes to LanletraWaitForSensor. Every exception, including one from the awaited call,
        /// is caught inside, so none escapes the method.
        /// </summary>
        public static async void OnCustomDefaultPRXAdded(DeviceWatcher watcher, DeviceInformation prxCustomSensorDevice)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXAdded : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            try
            {
                // A null result is stored as is and logged below; the waiting enable then reports
                // failure.
                clCustomDefaultPRX = await CustomSensor.FromIdAsync(prxCustomSensorDevice.Id);

                if (clCustomDefaultPRX != null)
                {
                    clCustomDefaultPRX.GetCurrentReading();       // this is important to start the sensor
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXAdded: clCustomDefaultPRX is Null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXAdded: Exception\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXAdded : Exit!\n", LanletraSensorSupportFunc.fptrLog);
        }
        /// <summary>
        /// Reads the timestamp key plus CustomKey indices 0 to 25, with 21 to 24 read only for one
        /// CSD flag value. The result goes only to cbFunOnEvent. No static copy is kept, so
        /// LanletraGetDataPRX has nothing to return for this category.
        /// </summary>
        unsafe private static void OnCustomDefaultPRXReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs prxData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXReadingChanged : Entry!\n", LanletraSensorSupportFunc.fptrLog);

            System.Threading.Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_OUT stOutArg = new ASL_ARG_OUT();
                ASL_ARG_IN stInArg = new ASL_ARG_IN();

                // Zero-filled for each reading. The CSD fields keep these zeros when the flag does
                // not match.
                ASL_PRXCustomDefaultData stPRXCustomDefaultData = new ASL_PRXCustomDefaultData();

                // Null means the category was disabled or its watcher stopped, and the reading is
                // then dropped.
                if (clCustomDefaultPRX != null)
                {
                    // Every value below is taken from this one reading object, so all fields
                    // describe the same sample.
                    CustomSensorReading reading = sender.GetCurrentReading();

                    /*0*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_Mp2Timestamp                    = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey_Mp2Timestamp]);
                    /*1*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_Presence                        = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[0]]);
                    /*2*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_Confidence                      = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[1]]);
                    /*3*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_Distance                        = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[2]]);
                    /*4*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_SensitivityDistance             = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[3]]);
                    /*5*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_SensitivityMotionThresold       = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[4]]);
                    /*6*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_LeaveTime                       = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[5]]);
                    /*7*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_SensitivityAirplaneMode         = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[6]]);
                    /*8*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_PresenceState                   = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[7]]);
                    /*9*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_ScreenAngle                     = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[8]]);
                    /*10*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_ApprDistThreshold               = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[9]]);
                    /*11*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_DetectDistThreshold             = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[10]]);
                    /*12*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_ApproachTimeOut                 = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[11]]);
                    /*13*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_ObsrFovDistThreshold            = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[12]]);
                    /*14*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_StatCloseObjMaxDistance         = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[13]]);
                    /*15*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_ConfidenceThreshold             = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[14]]);
                    /*16*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_ShortRange                      = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[15]]);
                    /*17*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_OpFrequency                     = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[16]]);
                    /*18*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_LongRange                       = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[17]]);
                    /*19*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_FeatureEnableMask               = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[18]]);
                    /*20*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_SensorMode                      = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[19]]);
                    /*21*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_CSDFlag                         = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[20]]);
                    // Only for this flag value are the four 64-bit CSD values read from CustomKey
                    // 21 to 24. For any other flag those keys are not read, and the fields stay 0.
                    // The WoV count that follows always reads CustomKey 25. Example: a matching
                    // flag reads 27 keys in total, and any other flag reads 23.
                    if ((uint)ASL_CSD_FLAG.eHPD_EGISVISON_V3 == stPRXCustomDefaultData.uiPRX_CustomDefault_CSDFlag)
                    {
                        /*22*/
                        stPRXCustomDefaultData.uiPRX_CustomDefault_CSD_0                       = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[21]]);
                        /*23*/
                        stPRXCustomDefaultData.uiPRX_CustomDefault_CSD_1                       = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[22]]);
                        /*24*/
                        stPRXCustomDefaultData.uiPRX_CustomDefault_CSD_2                       = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[23]]);
                        /*25*/
                        stPRXCustomDefaultData.uiPRX_CustomDefault_CSD_3                       = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[24]]);
                    }
                    /*26*/
                    stPRXCustomDefaultData.uiPRX_CustomDefault_WoVCount                        = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[25]]);
                    
                    // Sub index CUSTOM_DEFAULT tells the receiver that the buffer holds an
                    // ASL_PRXCustomDefaultData.
                    stInArg.uiSensorIdx = (uint)ASL_INT_SENSOR_IDX.ASL_INT_PRX;
                    stInArg.uiSensorSubIdx = (uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_DEFAULT;
                    // Points at the local struct, which is valid only for the duration of the
                    // callback.
                    stOutArg.uiBufferData = &stPRXCustomDefaultData;
                    stOutArg.uiLength = (uint)sizeof(ASL_PRXCustomDefaultData);

                    // Invoked under syncLock, like every other reading handler's callback.
                    LanletraSensorSupportFunc.cbFunOnEvent(&stInArg, &stOutArg);

                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXReadingChanged : Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXReadingChanged: Exception\n", LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomDefaultPRXReadingChanged : Exit\n", LanletraSensorSupportFunc.fptrLog);
                System.Threading.Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Stopped handler for the recorder category, with the same role as OnDefaultPRXStopped.
        /// </summary>
        public static void OnCustomRecorderPRXStopped(DeviceWatcher watcher, object prxRecorderSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);

                clCustomRecorderPRX = null;// Resetting PRXSensor object to null

            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnCustomRecorderPRXStopped : " + ex + "\n", LanletraSensorSupportFunc.fptrLog);
            }

            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Added handler for the recorder category, following the same flow as
        /// OnCustomDefaultPRXAdded.
        /// </summary>
        public static async void OnCustomRecorderPRXAdded(DeviceWatcher watcher, DeviceInformation prxRecorderSensorDevice)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXAdded : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            try
            {
                clCustomRecorderPRX = await CustomSensor.FromIdAsync(prxRecorderSensorDevice.Id);

                if (clCustomRecorderPRX != null)
                {
                    clCustomRecorderPRX.GetCurrentReading();       // this is important to start the sensor
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXAdded: clCustomRecorderPRX is Null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXAdded: Exception\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXAdded : Exit!\n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Fills the static sPRXRecorderData in place, which is what LanletraGetDataPRX later
        /// returns, and then hands a stack copy of it to cbFunOnEvent.
        /// </summary>
        unsafe private static void OnCustomRecorderPRXReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs prxData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXReadingChanged : Entry!\n", LanletraSensorSupportFunc.fptrLog);

            System.Threading.Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_OUT stOutArg = new ASL_ARG_OUT();
                ASL_ARG_IN stInArg = new ASL_ARG_IN();

                // Overwritten whole by the copy below before it reaches the callback.
                ASL_PRXRecorderData stPRXOutputdata = new ASL_PRXRecorderData();

                // A null field means disabled or stopped. The reading is then dropped, and
                // sPRXRecorderData keeps its previous content.
                if (clCustomRecorderPRX != null)
                {
                    // Key indices 0 to 4 hold the header fields, and the recorded values start at
                    // index 5.
                    CustomSensorReading reading = sender.GetCurrentReading();
                    /*0*/
                    sPRXRecorderData.uiPRX_Rec_Counter     = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[0]]);
                    /*1*/
                    sPRXRecorderData.uiPRX_Rec_Reserved    = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[1]]);
                    /*2*/
                    sPRXRecorderData.uiPRX_Rec_RecDataSize = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[2]]);
                    /*3*/
                    sPRXRecorderData.uiPRX_Rec_HwInfoLow   = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[3]]);
                    /*4*/
                    sPRXRecorderData.uiPRX_Rec_HwInfoHigh  = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[4]]);
                    /*5,...: RecDataSize recorded values*/
                    for (int i = 0; i < sPRXRecorderData.uiPRX_Rec_RecDataSize && i < 129; i++)
                    {
                        // Example: RecDataSize 3 reads CustomKey 5, 6 and 7 into slots 0 to 2. A
                        // size above 129 is cut to 129 slots, which reaches CustomKey 133. The
                        // static struct is not cleared first, so slots at and above the current
                        // size keep values from earlier readings.
                        sPRXRecorderData.uiPRX_Rec_RecData[i] = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[5 + i]]);
                    }

                    // Value copy, so the callback gets its own buffer, separate from the static
                    // that LanletraGetDataPRX copies from.
                    stPRXOutputdata = sPRXRecorderData;

                    stInArg.uiSensorIdx = (uint)ASL_INT_SENSOR_IDX.ASL_INT_PRX;
                    // Sub index CUSTOM_RECORDER tells the receiver that the buffer is an
                    // ASL_PRXRecorderData, and its byte size goes in uiLength.
                    stInArg.uiSensorSubIdx = (uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_RECORDER;
                    stOutArg.uiBufferData = &stPRXOutputdata;
                    stOutArg.uiLength = (uint)sizeof(ASL_PRXRecorderData);
                    LanletraSensorSupportFunc.cbFunOnEvent(&stInArg, &stOutArg);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXReadingChanged : Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXReadingChanged : Exception\n", LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomRecorderPRXReadingChanged : Exit!\n", LanletraSensorSupportFunc.fptrLog);
                System.Threading.Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Stopped handler for the face-info category, with the same role as OnDefaultPRXStopped.
        /// </summary>
        public static void OnCustomFaceInfoPRXStopped(DeviceWatcher watcher, object prxFaceInfoSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);

                clCustomFaceInfoPRX = null;// Resetting PRXSensor object to null
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnCustomFaceInfoPRXStopped : " + ex + "\n", LanletraSensorSupportFunc.fptrLog);
            }

            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Added handler for the face-info category, following the same flow as
        /// OnCustomDefaultPRXAdded.
        /// </summary>
        public static async void OnCustomFaceInfoPRXAdded(DeviceWatcher watcher, DeviceInformation prxFaceInfoSensorDevice)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXAdded : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            try
            {
                clCustomFaceInfoPRX = await CustomSensor.FromIdAsync(prxFaceInfoSensorDevice.Id);

                if (clCustomFaceInfoPRX != null)
                {
                    clCustomFaceInfoPRX.GetCurrentReading();       // this is important to start the sensor
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXAdded: clCustomFaceInfoPRX is Null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXAdded: Exception\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXAdded : Exit!\n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Reads 57 keys in a grouped layout: the face count, the shoulder-surfing status, then
        /// eleven blocks of five. Each block holds one field, with one entry per face slot. All
        /// five slots are filled on every reading, whatever the face count says.
        /// </summary>
        unsafe private static void OnCustomFaceInfoPRXReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs prxData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXReadingChanged : Entry!\n", LanletraSensorSupportFunc.fptrLog);

            System.Threading.Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_OUT stOutArg = new ASL_ARG_OUT();
                ASL_ARG_IN  stInArg = new ASL_ARG_IN();

                ASL_PRXFaceInfo stPRXOutputdata = new ASL_PRXFaceInfo();

                // Running key index shared by all the reads below. Its post-increment order
                // defines the key layout, so moving or inserting a read shifts every later key.
                int stringArrayIter = 0;
                if (clCustomFaceInfoPRX != null)
                {

                    CustomSensorReading reading = sender.GetCurrentReading();
                    // Key 0 is the face count and key 1 is the shoulder-surfing status, read in
                    // this order.
                    sPRXFaceInformation.uiPRX_FaceInfo_FaceNum                = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    sPRXFaceInformation.uiPRX_FaceInfo_Shoulder_surfing_status = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);

                    // ASL_FaceInfo is an unmanaged struct, so the five elements start zeroed and
                    // are filled one field at a time by the blocks below.
                    ASL_FaceInfo[] facedata = new ASL_FaceInfo[5];

                    // Keys 2 to 6 hold the face id for slots 0 to 4.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].uiFaceInfo_FaceId     = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 7 to 11 hold confidence. Example: slot 2's confidence is key 9.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].uiFaceInfo_Confidence = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 12 to 16 hold distance.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].uiFaceInfo_Distance   = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 17 to 21 hold the bounding-box x, read as signed values, so negative
                    // positions convert without overflow.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].iFaceInfo_bb_x         = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 22 to 26 hold the bounding-box y.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].iFaceInfo_bb_y         = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 27 to 31 hold the bounding-box width.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].iFaceInfo_bb_w         = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 32 to 36 hold the bounding-box height.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].iFaceInfo_bb_h         = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 37 to 41 hold head pitch.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].iFaceInfo_Head_pitch   = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 42 to 46 hold head yaw.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].iFaceInfo_Head_yaw     = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 47 to 51 hold head roll.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].iFaceInfo_Head_roll    = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }

                    // Keys 52 to 56 hold attention status, which leaves stringArrayIter at 57 when
                    // done.
                    for (int j = 0; j < 5; j++)
                    {
                        facedata[j].uiFaceInfo_HeadAttnStatus = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[stringArrayIter++]]);
                    }
                    // The static struct has five separately named slot fields instead of an array,
                    // so each array element is copied into its matching field. Both sides are
                    // pinned with fixed, because the static field and the array element are
                    // movable. Each copy moves exactly sizeof(ASL_FaceInfo) bytes.
                    fixed (ASL_FaceInfo* pDst0 = &sPRXFaceInformation.sPRX_FaceInfo0)
                    fixed (ASL_FaceInfo* pSrc0 = &facedata[0])
                    {
                        System.Buffer.MemoryCopy(pSrc0, pDst0, sizeof(ASL_FaceInfo), sizeof(ASL_FaceInfo));
                    }

                    fixed (ASL_FaceInfo* pDst1 = &sPRXFaceInformation.sPRX_FaceInfo1)
                    fixed (ASL_FaceInfo* pSrc1 = &facedata[1])
                    {
                        System.Buffer.MemoryCopy(pSrc1, pDst1, sizeof(ASL_FaceInfo), sizeof(ASL_FaceInfo));
                    }

                    fixed (ASL_FaceInfo* pDst2 = &sPRXFaceInformation.sPRX_FaceInfo2)
                    fixed (ASL_FaceInfo* pSrc2 = &facedata[2])
                    {
                        System.Buffer.MemoryCopy(pSrc2, pDst2, sizeof(ASL_FaceInfo), sizeof(ASL_FaceInfo));
                    }

                    fixed (ASL_FaceInfo* pDst3 = &sPRXFaceInformation.sPRX_FaceInfo3)
                    fixed (ASL_FaceInfo* pSrc3 = &facedata[3])
                    {
                        System.Buffer.MemoryCopy(pSrc3, pDst3, sizeof(ASL_FaceInfo), sizeof(ASL_FaceInfo));
                    }

                    fixed (ASL_FaceInfo* pDst4 = &sPRXFaceInformation.sPRX_FaceInfo4)
                    fixed (ASL_FaceInfo* pSrc4 = &facedata[4])
                    {
                        System.Buffer.MemoryCopy(pSrc4, pDst4, sizeof(ASL_FaceInfo), sizeof(ASL_FaceInfo));
                    }

                    // Logs only the count, the status and the heights of the first two slots.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXReadingChanged: Number Of faces: " + sPRXFaceInformation.uiPRX_FaceInfo_FaceNum.ToString() +
                        ", SS status: , " + sPRXFaceInformation.uiPRX_FaceInfo_Shoulder_surfing_status.ToString()+
                        ", Height1: " + sPRXFaceInformation.sPRX_FaceInfo0.iFaceInfo_bb_h.ToString() +
                        ", Height2: " + sPRXFaceInformation.sPRX_FaceInfo1.iFaceInfo_bb_h.ToString() +"\n", LanletraSensorSupportFunc.fptrLog);
                    
                    // The count, the status and the five slots are copied one by one from the
                    // static into the local that the callback receives.
                    stPRXOutputdata.uiPRX_FaceInfo_FaceNum                = sPRXFaceInformation.uiPRX_FaceInfo_FaceNum;
                    stPRXOutputdata.uiPRX_FaceInfo_Shoulder_surfing_status = sPRXFaceInformation.uiPRX_FaceInfo_Shoulder_surfing_status;
                    stPRXOutputdata.sPRX_FaceInfo0                        = sPRXFaceInformation.sPRX_FaceInfo0;
                    stPRXOutputdata.sPRX_FaceInfo1                        = sPRXFaceInformation.sPRX_FaceInfo1;
                    stPRXOutputdata.sPRX_FaceInfo2                        = sPRXFaceInformation.sPRX_FaceInfo2;
                    stPRXOutputdata.sPRX_FaceInfo3                        = sPRXFaceInformation.sPRX_FaceInfo3;
                    stPRXOutputdata.sPRX_FaceInfo4                        = sPRXFaceInformation.sPRX_FaceInfo4;
            

                    stInArg.uiSensorIdx = (uint)ASL_INT_SENSOR_IDX.ASL_INT_PRX;
                    // Sub index CUSTOM_FACEINFO with the byte size of ASL_PRXFaceInfo. The pointer
                    // refers to the local copy and is valid only during the call.
                    stInArg.uiSensorSubIdx = (uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_FACEINFO;
                    stOutArg.uiBufferData = &stPRXOutputdata;
                    stOutArg.uiLength = (uint)sizeof(ASL_PRXFaceInfo);
                    LanletraSensorSupportFunc.cbFunOnEvent(&stInArg, &stOutArg);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXReadingChanged : Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXReadingChanged : Exception\n", LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomFaceInfoPRXReadingChanged : Exit!\n", LanletraSensorSupportFunc.fptrLog);
                System.Threading.Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Stopped handler for the gesture-posture category, with the same role as
        /// OnDefaultPRXStopped.
        /// </summary>
        public static void OnCustomGesturePosturePRXStopped(DeviceWatcher watcher, object prxGesturePostureSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);

                clCustomGesturePosturePRX = null;// Resetting PRXSensor object to null
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnCustomGesturePosturePRXStopped : " + ex + "\n", LanletraSensorSupportFunc.fptrLog);
            }

            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Added handler for the gesture-posture category, following the same flow as
        /// OnCustomDefaultPRXAdded.
        /// </summary>
        public static async void OnCustomGesturePosturePRXAdded(DeviceWatcher watcher, DeviceInformation prxGesturePostureSensorDevice)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXAdded : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            try
            {
                clCustomGesturePosturePRX = await CustomSensor.FromIdAsync(prxGesturePostureSensorDevice.Id);

                if (clCustomGesturePosturePRX != null)
                {
                    clCustomGesturePosturePRX.GetCurrentReading();       // this is important to start the sensor
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXAdded: clCustomGesturePosturePRX is Null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXAdded: Exception\n", LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXAdded : Exit!\n", LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Reads CustomKey 0 to 27 into the three parts of sPRXGesturePostureInfo: keys 0 to 4 are
        /// gesture, 5 to 17 posture and 18 to 27 recognition. Keys 25 to 27 are read as 64-bit
        /// values. The static is then copied field by field into a local for cbFunOnEvent.
        /// </summary>
        unsafe private static void OnCustomGesturePosturePRXReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs prxData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXReadingChanged : Entry!\n", LanletraSensorSupportFunc.fptrLog);

            System.Threading.Monitor.Enter(syncLock);
            try
            {
                // In this handler the out-argument is named stPRXOutArg, and it plays the same
                // role as stOutArg elsewhere.
                ASL_ARG_IN stInArg = new ASL_ARG_IN();
                ASL_ARG_OUT stPRXOutArg = new ASL_ARG_OUT();

                ASL_PRXGesturePostureInfo stPRXOutputdata = new ASL_PRXGesturePostureInfo();
                // Null means disabled or stopped. The reading is dropped, and the static keeps its
                // last values for LanletraGetDataPRX.
                if (clCustomGesturePosturePRX != null)
                {

                    // Key order does not follow the field order. In the posture block
                    // iShoulderLeft_Y is key 12, after the face-center and face-size keys 8 to 11,
                    // so each index and its field must stay paired when editing.
                    CustomSensorReading reading = sender.GetCurrentReading();
                    /* 0 */
                    sPRXGesturePostureInfo.sPRX_GestureInfo.uiLeft_x                  = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[0]]);
                    /* 1 */
                    sPRXGesturePostureInfo.sPRX_GestureInfo.uiWidth                   = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[1]]);
                    /* 2 */
                    sPRXGesturePostureInfo.sPRX_GestureInfo.uiTop_y                   = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[2]]);
                    /* 3 */
                    sPRXGesturePostureInfo.sPRX_GestureInfo.uiHeight                  = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[3]]);
                    /* 4 */
                    sPRXGesturePostureInfo.sPRX_GestureInfo.uiGestureID               = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[4]]);

                    /* 5 */
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iShoulderRight_X          = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[5]]);
                    /* 6 */
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iShoulderRight_Y          = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[6]]);
                    /* 7 */
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iShoulderLeft_X           = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[7]]);
                    /* 8 */           
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iFaceCenter_X             = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[8]]);
                    /* 9 */          
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iFaceCenter_Y             = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[9]]);
                    /* 10 */          
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iFaceWidth                = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[10]]);
                    /* 11 */          
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iFaceHeight               = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[11]]);
                    /* 12 */          
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iShoulderLeft_Y           = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[12]]);
                    /* 13 */          
                    sPRXGesturePostureInfo.sPRX_PostureInfo.uiPostureId               = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[13]]);
                    /* 14 */      
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iChinShoulderDistance     = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[14]]);
                    /* 15     */  
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iNeckTilt                 = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[15]]);
                    /* 16    */   
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iHeadTilt                 = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[16]]);
                    /* 17 */      
                    sPRXGesturePostureInfo.sPRX_PostureInfo.iBodyTilt                 = Convert.ToInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[17]]);

                    /* 18 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_Type       = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[18]]);
                    /* 19 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_Capability = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[19]]);
                    /* 20 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_AudioID    = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[20]]);
                    /* 21 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_SceneID    = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[21]]);
                    /* 22 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_GestureID  = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[22]]);
                    /* 23 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_FacialID   = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[23]]);
                    /* 24 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_MouthConf  = Convert.ToUInt32(reading.Properties[LanletraSensorSupportFunc.CustomKey[24]]);
    
                    /* 25 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_JudgeInfo1 = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[25]]);
                    /* 26 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_JudgeInfo2 = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[26]]);
                    /* 27 */      
                    sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_JudgeInfo3 = Convert.ToUInt64(reading.Properties[LanletraSensorSupportFunc.CustomKey[27]]);
                    
                    // Every field read above is copied across here. A field added to the reads
                    // also needs a line here; otherwise the callback receives 0 for it, while
                    // LanletraGetDataPRX, which copies the whole static struct, returns the read
                    // value.
                    stPRXOutputdata.sPRX_GestureInfo.uiLeft_x       = sPRXGesturePostureInfo.sPRX_GestureInfo.uiLeft_x;
                    stPRXOutputdata.sPRX_GestureInfo.uiWidth        = sPRXGesturePostureInfo.sPRX_GestureInfo.uiWidth;
                    stPRXOutputdata.sPRX_GestureInfo.uiTop_y        = sPRXGesturePostureInfo.sPRX_GestureInfo.uiTop_y;
                    stPRXOutputdata.sPRX_GestureInfo.uiHeight       = sPRXGesturePostureInfo.sPRX_GestureInfo.uiHeight;
                    stPRXOutputdata.sPRX_GestureInfo.uiGestureID    = sPRXGesturePostureInfo.sPRX_GestureInfo.uiGestureID;

                    stPRXOutputdata.sPRX_PostureInfo.iShoulderRight_X     = sPRXGesturePostureInfo.sPRX_PostureInfo.iShoulderRight_X;
                    stPRXOutputdata.sPRX_PostureInfo.iShoulderRight_Y     = sPRXGesturePostureInfo.sPRX_PostureInfo.iShoulderRight_Y;
                    stPRXOutputdata.sPRX_PostureInfo.iShoulderLeft_X      = sPRXGesturePostureInfo.sPRX_PostureInfo.iShoulderLeft_X;
                    stPRXOutputdata.sPRX_PostureInfo.iFaceCenter_X        = sPRXGesturePostureInfo.sPRX_PostureInfo.iFaceCenter_X;
                    stPRXOutputdata.sPRX_PostureInfo.iFaceCenter_Y        = sPRXGesturePostureInfo.sPRX_PostureInfo.iFaceCenter_Y;
                    stPRXOutputdata.sPRX_PostureInfo.iFaceWidth           = sPRXGesturePostureInfo.sPRX_PostureInfo.iFaceWidth;
                    stPRXOutputdata.sPRX_PostureInfo.iFaceHeight          = sPRXGesturePostureInfo.sPRX_PostureInfo.iFaceHeight;
                    stPRXOutputdata.sPRX_PostureInfo.iShoulderLeft_Y      = sPRXGesturePostureInfo.sPRX_PostureInfo.iShoulderLeft_Y;
                    stPRXOutputdata.sPRX_PostureInfo.uiPostureId          = sPRXGesturePostureInfo.sPRX_PostureInfo.uiPostureId;
                    stPRXOutputdata.sPRX_PostureInfo.iChinShoulderDistance = sPRXGesturePostureInfo.sPRX_PostureInfo.iChinShoulderDistance;
                    stPRXOutputdata.sPRX_PostureInfo.iNeckTilt             = sPRXGesturePostureInfo.sPRX_PostureInfo.iNeckTilt;
                    stPRXOutputdata.sPRX_PostureInfo.iHeadTilt             = sPRXGesturePostureInfo.sPRX_PostureInfo.iHeadTilt;
                    stPRXOutputdata.sPRX_PostureInfo.iBodyTilt             = sPRXGesturePostureInfo.sPRX_PostureInfo.iBodyTilt;

                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_Type       = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_Type;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_Capability = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_Capability;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_AudioID    = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_AudioID;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_SceneID    = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_SceneID;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_GestureID  = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_GestureID;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_FacialID   = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_FacialID;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_MouthConf  = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_MouthConf;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_JudgeInfo1 = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_JudgeInfo1;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_JudgeInfo2 = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_JudgeInfo2;
                    stPRXOutputdata.sPRX_RecognitionInfo.uiRecognition_JudgeInfo3 = sPRXGesturePostureInfo.sPRX_RecognitionInfo.uiRecognition_JudgeInfo3;


                    stInArg.uiSensorIdx = (uint)ASL_INT_SENSOR_IDX.ASL_INT_PRX;
                    // Sub index CUSTOM_GESTUREPOSTURE, with the byte size of
                    // ASL_PRXGesturePostureInfo in uiLength.
                    stInArg.uiSensorSubIdx = (uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_GESTUREPOSTURE;
                    // Address of the local copy, valid only until this handler returns.
                    stPRXOutArg.uiBufferData = &stPRXOutputdata;
                    stPRXOutArg.uiLength = (uint)sizeof(ASL_PRXGesturePostureInfo);
                    LanletraSensorSupportFunc.cbFunOnEvent(&stInArg, &stPRXOutArg);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXReadingChanged : Callback Done.\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXReadingChanged : Exception\n", LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomGesturePosturePRXReadingChanged : Exit!\n", LanletraSensorSupportFunc.fptrLog);
                System.Threading.Monitor.Exit(syncLock);
            }
        }

        /// <summary>
        /// Enables the one category chosen by uiSensorSubIdx of the ASL_ARG_IN that pInArg points
        /// to, and returns an ASL_STATUS cast to uint. Each branch is skipped when its sensor field
        /// is already set, so a repeated enable returns success without touching the existing
        /// watcher. Otherwise it builds a watcher, attaches Added and Stopped, waits for the sensor
        /// field, and subscribes ReadingChanged. pInArg is read before the try, so it is assumed to
        /// be valid.
        /// </summary>
        unsafe public static uint LanletraEnablePRX(void* pInArg)
        {
            ASL_ARG_IN* pMtStInArg = (ASL_ARG_IN*)pInArg;
            ASL_STATUS enStatus = ASL_STATUS.eSTATUS_SUCCESS;

            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: SensorSubIdx: " + pMtStInArg->uiSensorSubIdx.ToString() + "\n", LanletraSensorSupportFunc.fptrLog);

            try
            {
                /**  Default
                 *  ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_DEFAULT            = 0
                 **/
                if (pMtStInArg->uiSensorSubIdx == (uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_DEFAULT)
                {
                    // Guard that makes enable idempotent for this category. A failed attempt
                    // leaves the field null, so a later enable tries again with a new watcher.
                    if (clDefaultPRX == null)
                    {
                        // ProximitySensor.GetDeviceSelector limits the watcher to proximity
                        // sensors.
                        watcherDefaultPRX = DeviceInformation.CreateWatcher(ProximitySensor.GetDeviceSelector());

                        // Handlers are attached before the wait, because the wait depends on
                        // OnDefaultPRXSensorAdded setting clDefaultPRX.
                        watcherDefaultPRX.Added += OnDefaultPRXSensorAdded;
                        watcherDefaultPRX.Stopped += OnDefaultPRXStopped;

                        // The lambda reads the static field each time it is evaluated, so it sees
                        // the value stored by the Added handler.
                        LanletraSensorSupportFunc.LanletraWaitForSensor(watcherDefaultPRX, () => clDefaultPRX != null);

                        // Checked again after the wait. A still-null field means no device was
                        // opened, so the call reports failure and no ReadingChanged handler is
                        // attached.
                        if (clDefaultPRX == null)
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: clDefaultPRX is null\n", LanletraSensorSupportFunc.fptrLog);
                            enStatus = ASL_STATUS.eSTATUS_FAILURE;
                        }
                        else { 
                            // The default sensor keeps its own report interval; only the custom
                            // categories set one.
                            clDefaultPRX.ReadingChanged += OnDefaultPRXReadingChanged;
                        }
                    }
                }
                else
                {
                    /**  CUSTOM Default
                     *  ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_DEFAULT       = 1
                     **/
                    if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_DEFAULT == pMtStInArg->uiSensorSubIdx)
                    {
                        // Same idempotent guard as the default branch, on the custom default
                        // sensor field.
                        if (clCustomDefaultPRX == null)
                        {
                            // The selector restricts enumeration to custom sensors with this
                            // category's vendor-defined type id.
                            strCustomDefaultPRXSelector = CustomSensor.GetDeviceSelector(sGUIDCustomDefaultPRXVendorDefinedTypeID);
                            watcherCustomDefaultPRX = DeviceInformation.CreateWatcher(strCustomDefaultPRXSelector);

                            watcherCustomDefaultPRX.Added += OnCustomDefaultPRXAdded;
                            watcherCustomDefaultPRX.Stopped += OnCustomDefaultPRXStopped;
                            // Waits for OnCustomDefaultPRXAdded, whose assignment happens only
                            // after its FromIdAsync await completes.
                            LanletraSensorSupportFunc.LanletraWaitForSensor(watcherCustomDefaultPRX, () => clCustomDefaultPRX != null);

                            if (clCustomDefaultPRX == null)
                            {
                                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: clCustomDefaultPRX is null\n", LanletraSensorSupportFunc.fptrLog);
                                enStatus = ASL_STATUS.eSTATUS_FAILURE;
                            }
                            else { 
                                // ReportInterval is in milliseconds, so 16 requests a reading
                                // about every 16 ms. It is set before ReadingChanged is attached.
                                clCustomDefaultPRX.ReportInterval = 16;
                                clCustomDefaultPRX.ReadingChanged += OnCustomDefaultPRXReadingChanged;
                                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: clCustomDefaultPRX is not null\n", LanletraSensorSupportFunc.fptrLog);
                            }
                        }
                    }
                    /**  CUSTOM Recorder
                     *  ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_RECORDER       = 2
                     **/
                    else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_RECORDER == pMtStInArg->uiSensorSubIdx)
                    {
                        if (clCustomRecorderPRX == null)
                        {
                            // Same watcher-and-wait sequence as the custom default branch, using
                            // the recorder type id and handlers.
                            strCustomRecorderPRXSelector = CustomSensor.GetDeviceSelector(sGUIDCustomRecorderPRXVendorDefinedTypeID);
                            watcherCustomRecorderPRX = DeviceInformation.CreateWatcher(strCustomRecorderPRXSelector);

                            watcherCustomRecorderPRX.Added += OnCustomRecorderPRXAdded;
                            watcherCustomRecorderPRX.Stopped += OnCustomRecorderPRXStopped;
                            LanletraSensorSupportFunc.LanletraWaitForSensor(watcherCustomRecorderPRX, () => clCustomRecorderPRX != null);

                            if (clCustomRecorderPRX == null)
                            {
                                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: clCustomRecorderPRX is null\n", LanletraSensorSupportFunc.fptrLog);
                                enStatus = ASL_STATUS.eSTATUS_FAILURE;
                            }
                            else { 
                                clCustomRecorderPRX.ReportInterval = 16;
                                clCustomRecorderPRX.ReadingChanged += OnCustomRecorderPRXReadingChanged;
                                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: clCustomRecorderPRX is not null\n", LanletraSensorSupportFunc.fptrLog);
                            }
                        }
                        
                    }
                    /**  CUSTOM FaceInfo
                     *  ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_FACEINFO       = 3
                     **/
                    else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_FACEINFO == pMtStInArg->uiSensorSubIdx)
                    {
                        if (clCustomFaceInfoPRX == null)
                        {
                            // Same sequence, using the face-info type id and handlers.
                            strCustomFaceInfoPRXSelector = CustomSensor.GetDeviceSelector(sGUIDCustomFaceInfoPRXVendorDefinedTypeID);
                            watcherCustomFaceInfoPRX = DeviceInformation.CreateWatcher(strCustomFaceInfoPRXSelector);

                            watcherCustomFaceInfoPRX.Added += OnCustomFaceInfoPRXAdded;
                            watcherCustomFaceInfoPRX.Stopped += OnCustomFaceInfoPRXStopped;
                            LanletraSensorSupportFunc.LanletraWaitForSensor(watcherCustomFaceInfoPRX, () => clCustomFaceInfoPRX != null);

                            if (clCustomFaceInfoPRX == null)
                            {
                                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: clCustomFaceInfoPRX is null\n", LanletraSensorSupportFunc.fptrLog);
                                enStatus = ASL_STATUS.eSTATUS_FAILURE;
                            }
                            else { 
                                clCustomFaceInfoPRX.ReportInterval = 16;
                                clCustomFaceInfoPRX.ReadingChanged += OnCustomFaceInfoPRXReadingChanged;
                                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: Custom HPD FaceInfo not null\n", LanletraSensorSupportFunc.fptrLog);
                            }
                        }
                    }
                    /**  CUSTOM GesturePosture
                     *  ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_GESTUREPOSTURE = 4
                     **/
                    else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_GESTUREPOSTURE == pMtStInArg->uiSensorSubIdx)
                    {
                        if (clCustomGesturePosturePRX == null)
                        {
                            // Same sequence, using the gesture-posture type id and handlers.
                            strCustomGesturePosturePRXSelector = CustomSensor.GetDeviceSelector(sGUIDCustomGesturePosturePRXVendorDefinedTypeID);
                            watcherCustomGesturePosturePRX = DeviceInformation.CreateWatcher(strCustomGesturePosturePRXSelector);

                            watcherCustomGesturePosturePRX.Added += OnCustomGesturePosturePRXAdded;
                            watcherCustomGesturePosturePRX.Stopped += OnCustomGesturePosturePRXStopped;
                            LanletraSensorSupportFunc.LanletraWaitForSensor(watcherCustomGesturePosturePRX, () => clCustomGesturePosturePRX != null);

                            if (clCustomGesturePosturePRX == null)
                            {
                                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: clCustomGesturePosturePRX is null\n", LanletraSensorSupportFunc.fptrLog);
                                enStatus = ASL_STATUS.eSTATUS_FAILURE;
                            }
                            else { 
                                clCustomGesturePosturePRX.ReportInterval = 16;
                                clCustomGesturePosturePRX.ReadingChanged += OnCustomGesturePosturePRXReadingChanged;
                                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: clCustomGesturePosturePRX is not null\n", LanletraSensorSupportFunc.fptrLog);
                            }
                        }
                    }
                    else
                    {
                        // A sub index outside 0 to 4 reaches here and fails without creating
                        // anything.
                        LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: SensorSubIdx Not supported\n", LanletraSensorSupportFunc.fptrLog);
                        enStatus = ASL_STATUS.eSTATUS_FAILURE;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from watcher creation, the wait or the subscriptions is reported
                // as failure, without undoing steps already taken.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX: Exception\n", LanletraSensorSupportFunc.fptrLog);
                enStatus = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnablePRX : Exit!\n", LanletraSensorSupportFunc.fptrLog);

            return (uint)enStatus;
        }

        /// <summary>
        /// Disables one category. It detaches ReadingChanged, sets a custom sensor's ReportInterval
        /// back to 0, detaches the watcher handlers, stops the watcher and clears the sensor field.
        /// An unknown sub index or any exception gives failure.
        /// </summary>
        unsafe public static uint LanletraDisablePRX(void* pInArg)
        {
            ASL_ARG_IN* pMtStInArg = (ASL_ARG_IN*)pInArg;
            ASL_STATUS enStatus = ASL_STATUS.eSTATUS_SUCCESS;

            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisablePRX : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisablePRX: SensorSubIdx: " + pMtStInArg->uiSensorSubIdx.ToString() + "\n", LanletraSensorSupportFunc.fptrLog);

            try
            {
                if (pMtStInArg->uiSensorSubIdx == (uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_DEFAULT)
                {
                    // The sensor may already be null, for example after a failed enable, so only
                    // the event detach is guarded. The watcher calls below are not guarded.
                    if (clDefaultPRX != null)
                    {
                        clDefaultPRX.ReadingChanged -= OnDefaultPRXReadingChanged;
                    }
                    // Added and Stopped are removed before Stop, so OnDefaultPRXStopped does not
                    // run for this stop and the field is cleared directly below. If no watcher was
                    // ever created for this category the field is null, the call throws, and the
                    // catch reports failure.
                    watcherDefaultPRX.Added -= OnDefaultPRXSensorAdded;
                    watcherDefaultPRX.Stopped -= OnDefaultPRXStopped;
                    watcherDefaultPRX.Stop();
                    // Cleared so the next enable sees null and builds a fresh watcher. A reading
                    // handler already waiting on syncLock then sees null and returns without a
                    // callback.
                    clDefaultPRX = null;
                }
                else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_DEFAULT == pMtStInArg->uiSensorSubIdx)
                {
                    if (clCustomDefaultPRX != null)
                    {
                        clCustomDefaultPRX.ReadingChanged -= OnCustomDefaultPRXReadingChanged;
                        // The interval is set back to 0 after the handler is detached and before
                        // the reference is dropped.
                        clCustomDefaultPRX.ReportInterval = 0;
                    }
                    // Same detach-then-stop order as the default branch.
                    watcherCustomDefaultPRX.Added -= OnCustomDefaultPRXAdded;
                    watcherCustomDefaultPRX.Stopped -= OnCustomDefaultPRXStopped;
                    watcherCustomDefaultPRX.Stop();
                    clCustomDefaultPRX = null;
                }
                else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_RECORDER == pMtStInArg->uiSensorSubIdx)
                {
                    if (clCustomRecorderPRX != null)
                    {
                        clCustomRecorderPRX.ReadingChanged -= OnCustomRecorderPRXReadingChanged;
                        clCustomRecorderPRX.ReportInterval = 0;
                    }
                    watcherCustomRecorderPRX.Added -= OnCustomRecorderPRXAdded;
                    watcherCustomRecorderPRX.Stopped -= OnCustomRecorderPRXStopped;
                    watcherCustomRecorderPRX.Stop();
                    clCustomRecorderPRX = null;
                }
                else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_FACEINFO == pMtStInArg->uiSensorSubIdx)
                {
                    if (clCustomFaceInfoPRX != null)
                    {
                        clCustomFaceInfoPRX.ReadingChanged -= OnCustomFaceInfoPRXReadingChanged;
                        clCustomFaceInfoPRX.ReportInterval = 0;
                    }
                    watcherCustomFaceInfoPRX.Added -= OnCustomFaceInfoPRXAdded;
                    watcherCustomFaceInfoPRX.Stopped -= OnCustomFaceInfoPRXStopped;
                    watcherCustomFaceInfoPRX.Stop();
                    clCustomFaceInfoPRX = null;
                }
                else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_GESTUREPOSTURE == pMtStInArg->uiSensorSubIdx)
                {
                    if (clCustomGesturePosturePRX != null)
                    {
                        clCustomGesturePosturePRX.ReadingChanged -= OnCustomGesturePosturePRXReadingChanged;
                        clCustomGesturePosturePRX.ReportInterval = 0;
                    }
                    watcherCustomGesturePosturePRX.Added -= OnCustomGesturePosturePRXAdded;
                    watcherCustomGesturePosturePRX.Stopped -= OnCustomGesturePosturePRXStopped;
                    watcherCustomGesturePosturePRX.Stop();
                    clCustomGesturePosturePRX = null;
                }
                else
                {
                    // A sub index outside 0 to 4 is not acted on.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisablePRX: SensorSubIdx Not supported\n", LanletraSensorSupportFunc.fptrLog);
                    enStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisablePRX: Exception\n", LanletraSensorSupportFunc.fptrLog);
                enStatus = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisablePRX : Exit!\n", LanletraSensorSupportFunc.fptrLog);

            return (uint)enStatus;
        }
        /**
         * \brief Function to get PRX data from the system
         *
         *  \param [in]     type of mode void*
         *  \param [out]    parameter void*
         *  \return         return type uint
         *
         */
        unsafe public static uint LanletraGetDataPRX(void* pInArg, void* pOutArg)
        {
            // Both argument structs are copied into locals first, and the out copy is written back
            // at the end. The caller therefore sees the updated uiLength only after the method
            // finishes.
            ASL_ARG_IN  mtStInArg;
            ASL_ARG_OUT mtStOutArg;
            ASL_STATUS enStatus = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraGetDataPRX : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            // From the input, only uiSensorSubIdx is used. From the output, uiBufferData is the
            // destination address.
            System.Buffer.MemoryCopy(pInArg, &mtStInArg, sizeof(ASL_ARG_IN), sizeof(ASL_ARG_IN));
            System.Buffer.MemoryCopy(pOutArg, &mtStOutArg, sizeof(ASL_ARG_OUT), sizeof(ASL_ARG_OUT));
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraGetDataPRX: SensorSubIdx: "+ mtStInArg.uiSensorSubIdx.ToString() + "\n", LanletraSensorSupportFunc.fptrLog);
            
            
            // Held across the copy so it cannot overlap a reading handler that is writing the same
            // static struct.
            System.Threading.Monitor.Enter(syncLock);
            /**  CUSTOM Recorder
             *  ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_RECORDER       = 2
             **/
            if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_RECORDER == mtStInArg.uiSensorSubIdx)
            {
                // Static fields are movable, so the struct is pinned with fixed before its address
                // is taken.
                fixed (void* pSensorCategoryData = &sPRXRecorderData)
                {
                    // The destination size is passed as the source size, so the caller's buffer
                    // must hold at least sizeof(ASL_PRXRecorderData) bytes. The incoming uiLength
                    // plays no part in this copy.
                    System.Buffer.MemoryCopy(pSensorCategoryData, mtStOutArg.uiBufferData, sizeof(ASL_PRXRecorderData), sizeof(ASL_PRXRecorderData));
                    // uiLength is replaced by the number of bytes written.
                    mtStOutArg.uiLength = (uint)sizeof(ASL_PRXRecorderData);
                }
            }
            /**  CUSTOM FaceInfo
             *  ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_FACEINFO       = 3
             **/
            else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_FACEINFO == mtStInArg.uiSensorSubIdx)
            {
                // Returns the face-info struct as last written by
                // OnCustomFaceInfoPRXReadingChanged. It is all zeros if no reading has arrived
                // yet, and disabling does not clear it.
                fixed (void* pSensorCategoryData = &sPRXFaceInformation)
                {
                    // Same size rule as the recorder copy: the caller's buffer must fit
                    // sizeof(ASL_PRXFaceInfo).
                    System.Buffer.MemoryCopy(pSensorCategoryData, mtStOutArg.uiBufferData, sizeof(ASL_PRXFaceInfo), sizeof(ASL_PRXFaceInfo));
                    mtStOutArg.uiLength = (uint)sizeof(ASL_PRXFaceInfo);
                }
            }
            /**  CUSTOM GesturePosture
             *  ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_GESTUREPOSTURE = 4
             **/
            else if ((uint)ASL_PRX_ATTRIB_CATEGORY.ASL_PRX_ATTRIB_CUSTOM_GESTUREPOSTURE == mtStInArg.uiSensorSubIdx)
            {
                // Returns the gesture-posture struct as last written by its reading handler, or
                // zeros if none has arrived yet.
                fixed (void* pSensorCategoryData = &sPRXGesturePostureInfo)
                {
                    System.Buffer.MemoryCopy(pSensorCategoryData, mtStOutArg.uiBufferData, sizeof(ASL_PRXGesturePostureInfo), sizeof(ASL_PRXGesturePostureInfo));
                    mtStOutArg.uiLength = (uint)sizeof(ASL_PRXGesturePostureInfo);
                }
            }
            else
            {
                // Sub indices 0 and 1 land here too, so only categories 2 to 4 can be polled. The
                // buffer is untouched, and uiLength keeps its incoming value.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraGetDataPRX: SensorSubIdx Not supported\n", LanletraSensorSupportFunc.fptrLog);
                enStatus = ASL_STATUS.eSTATUS_FAILURE;
            }
            System.Threading.Monitor.Exit(syncLock);
            // The out struct is written back even on failure. On success, uiLength is the only
            // member changed.
            System.Buffer.MemoryCopy(&mtStOutArg, pOutArg, sizeof(ASL_ARG_OUT), sizeof(ASL_ARG_OUT));
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraGetDataPRX : Exit!\n", LanletraSensorSupportFunc.fptrLog);

            return (uint)enStatus;
        }
    }
}
