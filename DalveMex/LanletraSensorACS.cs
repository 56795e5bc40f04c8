/*
 * Connects two Windows ambient light sensors, a standard LightSensor and a vendor-defined
 * CustomSensor, to a pointer-based event callback. LanletraEnableACS picks a sensor by the
 * sub-index in the incoming ASL_ARG_IN and builds a DeviceWatcher, whose Added handler opens the
 * sensor into a static field. It waits for that field, then sets the report interval and
 * subscribes the reading handler; LanletraDisableACS undoes these steps in roughly reverse order.
 * Each reading handler packs its values into a stack struct and passes pointers to it to
 * LanletraSensorSupportFunc.cbFunOnEvent while holding syncLock. The custom handler also stores
 * colour temperature and chromaticity in static fields, which the default handler copies into its
 * own lux events while the custom sensor is open.
 */
using System;
using System.Threading;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors.Custom;
using Windows.Devices.Sensors;


namespace DalveMex
{
    /// <summary>
    /// All members are static, so there is one default and one custom sensor per process. The two
    /// are enabled and disabled separately by sub-index, and a null sensor field means that sensor
    /// is not open.
    /// </summary>
    class LanletraSensorACS
    {
        /// <summary>Store the HID Light Sensor object</summary>
        static LightSensor clDefaultACS = null;
        /// <summary>Store the HID Custom Light Sensor object</summary>
        static CustomSensor clCustomACS = null;
        /// <summary>HID UUID for Custom ACS VID/PID</summary>
        private static Guid sGUIDCustomACSDeviceVendorDefinedTypeID = new Guid("DAC63FF6-39E4-43B8-8193-963D1B54C93A");
        /// <summary>
        /// Created anew in LanletraEnableACS whenever the matching sensor field is null, and used
        /// by LanletraDisableACS to detach handlers and stop enumeration. A disable call for a
        /// sub-index that was never enabled finds the watcher null, throws, and the catch turns
        /// that into a failure status.
        /// </summary>
        private static DeviceWatcher watcherCustomACS, watcherDefaultACS;
        /// <summary>Custom ACS Selector</summary>
        private static string strCustomACSSelector;
        /// <summary>
        /// Last colour temperature from the custom sensor. It is written by
        /// OnCustomACSReadingChanged and read by OnDefaultACSReadingChanged, both under syncLock.
        /// It stays 0 until the first custom reading and keeps its last value after that sensor
        /// goes away, though the default handler sends zeros while clCustomACS is null.
        /// </summary>
        static uint uiCCT = 0;
        /// <summary>
        /// Chromaticity x and y taken from the same custom reading as uiCCT. Because both handlers
        /// hold syncLock, a default event cannot read these while a custom event is part way
        /// through writing them.
        /// </summary>
        static float fChromaX = 0;
        static float fChromaY = 0;
        /// <summary>For Sensor Settings SET request{accessing the device driver} synchronization</summary>
        private static object syncLock = new object();
        /// <summary>
        /// Runs when the default watcher stops while this handler is still attached. Clearing the
        /// field lets the next LanletraEnableACS call build a new watcher, since enable does
        /// nothing while the field is set. LanletraDisableACS detaches this handler before
        /// stopping, so it does not run on that path.
        /// </summary>
        public static void OnDefaultACSStopped(DeviceWatcher watcher, object acsDefaultSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                LanletraSensorACS.clDefaultACS = null;
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultACSStopped : " + ex + "\n",
                                LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }
        /// <summary>
        /// The watcher regains control at the await, and the field is set only when FromIdAsync
        /// finishes; that assignment is the condition LanletraEnableACS waits on. Because the
        /// method is async void, errors after the await can only be handled by the catch below.
        /// </summary>
        public static async void OnDefaultACSAdded(DeviceWatcher watcher, DeviceInformation acsDefaultSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSAdded : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                //
                // Get the proper HID device
                //
                LanletraSensorACS.clDefaultACS = await LightSensor.FromIdAsync(acsDefaultSensorDevice.Id);
                // A null result leaves the field null, so the enable wait does not see a ready
                // sensor and enable reports failure if it stays that way.
                if (LanletraSensorACS.clDefaultACS != null)
                {
                    LanletraSensorACS.clDefaultACS.GetCurrentReading();
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSAdded : clDefaultACS is null\n",
                                                            LanletraSensorSupportFunc.fptrLog);
	}
            }
            catch (Exception ex)
            {
                // If FromIdAsync throws, the assignment never happens and the field keeps whatever
                // it held before, normally null, so enable sees no new sensor.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultACSAdded : " + ex + "\n", 
                                                        LanletraSensorSupportFunc.fptrLog);
            }

            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSAdded : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }
        /// <summary>
        /// Invoked for each LightSensor reading once LanletraEnableACS has attached it. The method
        /// is unsafe because it hands the callback raw addresses of local structs. Entry is logged
        /// before syncLock is taken, so the log shows arrival even while the custom handler holds
        /// the lock.
        /// </summary>
        unsafe static void OnDefaultACSReadingChanged(LightSensor sender, LightSensorReadingChangedEventArgs acsData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSReadingChanged : Entry! \n", LanletraSensorSupportFunc.fptrLog);
            // Taken before the try so that the finally releases only a lock that is actually held.
            // It serialises this handler with the custom one, and so with every callback
            // invocation from this class.
            Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN sSensorEventIn = new ASL_ARG_IN();
                ASL_ARG_OUT sSensorEventOut = new ASL_ARG_OUT();
                ASL_ACSDefaultData sAsl_ACSDefaultData = new ASL_ACSDefaultData();
                float fLux = 0;
                // Disable and the Stopped handler set this field to null, so a reading event that
                // arrives after either of them sends nothing.
                if (LanletraSensorACS.clDefaultACS != null)
                {
                    // Lux comes from the event args rather than from a fresh GetCurrentReading on
                    // the sensor field.
                    fLux = acsData.Reading.IlluminanceInLux;
                    sAsl_ACSDefaultData.fACS_Default_Lux = fLux;
                    // Colour data comes from the latest custom reading only while the custom
                    // sensor is open; otherwise zeros are sent. For example, after a custom
                    // reading stores CCT 4000, x 0.38 and y 0.37, a default event with 150 lux
                    // sends 150, 0.38, 0.37 and 4000. Once the custom sensor is stopped, the same
                    // event sends 150, 0, 0 and 0.
                    if (LanletraSensorACS.clCustomACS != null)
                    {
                        sAsl_ACSDefaultData.fACS_Default_ChromaticityX = LanletraSensorACS.fChromaX;
                        sAsl_ACSDefaultData.fACS_Default_ChromaticityY = LanletraSensorACS.fChromaY;
                        sAsl_ACSDefaultData.uiACS_Default_Light_Temperature = LanletraSensorACS.uiCCT;
                    }
                    else
                    {
                        sAsl_ACSDefaultData.fACS_Default_ChromaticityX = 0;
                        sAsl_ACSDefaultData.fACS_Default_ChromaticityY = 0;
                        sAsl_ACSDefaultData.uiACS_Default_Light_Temperature = 0;
                    }
                    // The sensor index and sub-index tell the receiver that the buffer holds an
                    // ASL_ACSDefaultData. uiLength carries that struct's byte size from sizeof, so
                    // the buffer type and length travel together with the pointer.
                    sSensorEventIn.uiSensorIdx = (uint)LanletraAtlHidDevices.deviceIds.ACS;
                    sSensorEventIn.uiSensorSubIdx = (uint)ASL_SensorACSidx.DEVICE_ACS_DEFAULT;
                    sSensorEventOut.uiBufferData = &sAsl_ACSDefaultData;
                    sSensorEventOut.uiLength = (uint)sizeof(ASL_ACSDefaultData);
                    // Called synchronously while syncLock is held. Both pointers address locals of
                    // this stack frame, so they are valid only until this method returns, and
                    // anything the receiver keeps has to be copied.
                    LanletraSensorSupportFunc.cbFunOnEvent(&sSensorEventIn, &sSensorEventOut);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSReadingChanged: Callback Done.\n",
                                                            LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                // A conversion or callback exception is logged here, and nothing further is sent
                // for this reading.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSReadingChanged : Exception - " + ex + "\n",
                                LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultACSReadingChanged : Exit! \n", LanletraSensorSupportFunc.fptrLog);
                // Released in finally, so an exception in the reading or in the callback still
                // frees the lock for the next event.
                Monitor.Exit(syncLock);
            }
        }
        /// <summary>
        /// Counterpart of OnDefaultACSStopped for the custom watcher. Clearing clCustomACS both
        /// re-arms LanletraEnableACS and makes the default handler send zero colour values.
        /// </summary>
        public static void OnCustomACSStopped(DeviceWatcher watcher, object acsCustomSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSStopped : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                LanletraSensorACS.clCustomACS = null;
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnCustomACSStopped : " + ex + "\n",
                                                        LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSStopped : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }
        /// <summary>
        /// Same pattern as OnDefaultACSAdded, but for the vendor-defined sensor: clCustomACS is
        /// assigned after the await, and that assignment is what LanletraEnableACS waits for.
        /// </summary>
        public static async void OnCustomACSAdded(DeviceWatcher watcher, DeviceInformation acsCustomSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSAdded : Entry! \n", LanletraSensorSupportFunc.fptrLog);
                //
                // Get the proper HID device
                //
                LanletraSensorACS.clCustomACS = await CustomSensor.FromIdAsync(acsCustomSensorDevice.Id);
                if (LanletraSensorACS.clCustomACS != null)
                {
                    LanletraSensorACS.clCustomACS.GetCurrentReading();
                }
                else
                {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSAdded : clCustomACS is null\n", 
                                                            LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                // On an exception the assignment is skipped, so clCustomACS keeps its previous
                // value and enable's wait does not succeed from this event.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnCustomACSAdded : " + ex + "\n", 
                                                        LanletraSensorSupportFunc.fptrLog);
            }

            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSAdded : Exit! \n", LanletraSensorSupportFunc.fptrLog);
        }
        /// <summary>
        /// Runs for each custom sensor reading. It pulls every value from the reading's property
        /// bag, updates the shared colour fields, fills an ASL_ACSCustomData and passes it to the
        /// callback, all under syncLock.
        /// </summary>
        unsafe static void OnCustomACSReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs acsData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSReadingChanged : Entry!\n", LanletraSensorSupportFunc.fptrLog);
            Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN sSensorEventIn = new ASL_ARG_IN();
                ASL_ARG_OUT sSensorEventOut = new ASL_ARG_OUT();
                ASL_ACSCustomData sAsl_ACSCustomData = new ASL_ACSCustomData();
                // Staging area for the offset 0 block. It is filled only for layout version 1;
                // otherwise it stays all zero, like every field of the freshly created structs
                // above.
                ASL_ACSCustomOffset0DataV1 sAsl_ACSCustomOffset0DataV1 = new ASL_ACSCustomOffset0DataV1();
                // Every local starts at 0, so any value whose guard below is not met is sent as 0.
                UInt64 uiMp2timestamp = 0;
                float fLux = 0;
                float fTristimulusValueX = 0;
                float fTristimulusValueY = 0;
                float fTristimulusValueZ = 0;
                float fKxTristimulus = 0;
                float fKyTristimulus = 0;
                float fKzTristimulus = 0;
                float fKir1Tristimulus=0;
                float fLuxGain=0;
                UInt32 uiColorValue_X = 0;
                UInt32 uiColorValue_Y = 0;
                UInt32 uiColorValue_Z = 0;
                UInt32 uiIR_1 = 0;
                UInt32 uiIR_2 = 0;
                UInt32 uiAtime = 0;
                UInt32 uiAgain = 0;
                UInt32 uiIsValid = 0;
                UInt32 uiSamplingPeriod = 0;
                UInt32 uiCalibrationStatus = 0;
                UInt32 CSDFlag = 0,CSDOffsetValidFlag=0,Offest0Version=0;
                UInt64 CSD_0 = 0, CSD_1 = 0, CSD_2 = 0, CSD_3 = 0;
                float fUnScaledLux = 0;
                if (LanletraSensorACS.clCustomACS != null)
                {
                    // The values come from sender.GetCurrentReading, not from acsData.Reading.
                    CustomSensorReading acsReadingObj = sender.GetCurrentReading();
                    // The timestamp has its own key. Every other lookup casts an
                    // ASL_CustomACSIndex member to int and uses it as a position in the CustomKey
                    // array, so that enum and that array have to stay in the same order. A missing
                    // key makes the indexer throw, and the catch then skips the callback for this
                    // reading.
                    uiMp2timestamp = Convert.ToUInt64(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey_Mp2Timestamp]);
                    fLux = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_LUX_F32]]);
                    // The shared fields are written as soon as each value is converted, before the
                    // remaining lookups. If a later lookup throws, the new temperature or
                    // chromaticity still reaches later default events, even though this reading
                    // sends nothing.
                    LanletraSensorACS.uiCCT = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_TCP_U32]]);
                    LanletraSensorACS.fChromaX = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CIE_X_F32]]);
                    LanletraSensorACS.fChromaY = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CIE_Y_F32]]);
                    fTristimulusValueX = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CIE_X_UNCORR_F32]]);
                    fTristimulusValueY = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CIE_Y_UNCORR_F32]]);
                    fTristimulusValueZ = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CIE_Z_UNCORR_F32]]);
                    uiColorValue_X = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_COLOR_X_U32]]);
                    uiColorValue_Y = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_COLOR_Y_U32]]);
                    uiColorValue_Z = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_COlOR_Z_U32]]);
                    uiIR_1 = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_IR_U32]]);
                    uiIR_2 = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_IR2_U32]]);
                    uiAtime = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_ATIME_U32]]);
                    uiAgain = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_AGAIN_U32]]);
                    uiIsValid = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_DATA_ISVALID_U32]]);
                    fKxTristimulus = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_TRISTIMULUS_X_U32]]);
                    fKyTristimulus = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_TRISTIMULUS_Y_U32]]);
                    fKzTristimulus = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_TRISTIMULUS_Z_U32]]);
                    fKir1Tristimulus = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_TRISTIMULUS_IR1_U32]]);
                    fLuxGain = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_LUX_GAIN_U32]]);
                    uiCalibrationStatus = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CALIB_STATUS_U32]]);
                    uiSamplingPeriod = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_SAMPLING_PERIOD_U32]]);
                    CSDFlag = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_DATA_VALID_U32]]);
                    // Only the eALS_EGISVISON_V1 flag value triggers these four lookups, so their
                    // keys are needed only in that case. Any other flag leaves CSD_0 to CSD_3 at
                    // 0.
                    if((uint)ASL_CSD_FLAG.eALS_EGISVISON_V1==CSDFlag)
                    {
                        CSD_0 = Convert.ToUInt64(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_CAP_0_U64]]);
                        // CSD_1 to CSD_3 are converted as 32-bit values and widened into the
                        // 64-bit locals, while CSD_0 is read as a 64-bit value.
                        CSD_1 = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_CAP_1_U32]]);
                        CSD_2 = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_CAP_2_U32]]);
                        CSD_3 = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_CAP_3_U32]]);
                    }
                    // This is a bit mask of offset blocks, and only bit 0 is tested. For example,
                    // 0x1 and 0x3 both read the offset 0 block, while 0x2 reads nothing more,
                    // although the mask itself is still passed on in the struct.
                    CSDOffsetValidFlag = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_OFFSET_VALID_U32]]);
                    if(CSDOffsetValidFlag!=0)
                    {
                        if ((CSDOffsetValidFlag & 0x1)!=0)//offset0
                        {
                            Offest0Version = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_OFFSET_V0_VERSION_U32]]);
                            // Only layout version 1 is decoded. Any other version number is still
                            // sent through uiACS_Custom_Offset0Version, but the V1 fields stay 0.
                            if (Offest0Version == 1)
                            {
                                sAsl_ACSCustomOffset0DataV1.uiSerialNrHigh = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_SERIAL_NUMBER_HI_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiSerialNrLow = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_SERIAL_NUMBER_LO_U32]]);

                                sAsl_ACSCustomOffset0DataV1.fTriX = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_TRISTIMULUS_X_F32]]);
                                sAsl_ACSCustomOffset0DataV1.fTriY = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_TRISTIMULUS_Y_F32]]);
                                sAsl_ACSCustomOffset0DataV1.fTriZ = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_TRISTIMULUS_Z_F32]]);

                                sAsl_ACSCustomOffset0DataV1.uiVersion = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_VERSION_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiLightType = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_LIGHT_TYPE_U32]]);
                                sAsl_ACSCustomOffset0DataV1.fDUV = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_DUV_F32]]);
                                sAsl_ACSCustomOffset0DataV1.fFlickerFreq = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_FLICKER_FREQ_F32]]);
                                sAsl_ACSCustomOffset0DataV1.uiHgLCount = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_HGL_COUNT_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiHgHCount = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_HGH_COUNT_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiCLRCount = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_CLR_COUNT_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiChGainX = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_CH_X_GAIN_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiChGainY = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_CH_Y_GAIN_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiChGainZ = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_CH_Z_GAIN_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiChGainIR = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_CH_IR_GAIN_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiChGainHgL = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_CH_HGL_GAIN_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiChGainHgH = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_CH_HGH_GAIN_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiChGainCLR = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_CH_CLR_GAIN_U32]]);
                                sAsl_ACSCustomOffset0DataV1.uiMod7Gain = Convert.ToUInt32(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.AMS_CSD_V1_0_MOD7_GAIN_U32]]);
                            }
                        }
                    }
                    // Read without any guard, like the values above the CSD block, so this key
                    // must be present even when both CSD flags are 0.
                    fUnScaledLux = Convert.ToSingle(acsReadingObj.Properties[LanletraSensorSupportFunc.CustomKey[(int)ASL_CustomACSIndex.ALS_UNSCALED_LUX_F32]]);
                    // Copied field by field into the struct the callback receives. The colour
                    // values come from the shared fields that were just updated, so this event and
                    // the following default events carry the same temperature and chromaticity.
                    sAsl_ACSCustomData.uiACS_Custom_Mp2Timestamp = uiMp2timestamp;
                    sAsl_ACSCustomData.fACS_Custom_LightLevel_Lux = fLux;
                    sAsl_ACSCustomData.uiACS_Custom_LightTemperature_Kelvins = LanletraSensorACS.uiCCT;
                    sAsl_ACSCustomData.fACS_Custom_LightChromaticityX = LanletraSensorACS.fChromaX;
                    sAsl_ACSCustomData.fACS_Custom_LightChromaticityY = LanletraSensorACS.fChromaY;
                    sAsl_ACSCustomData.uiACS_Custom_IsValid = uiIsValid;
                    sAsl_ACSCustomData.uiACS_Custom_Again = uiAgain;
                    sAsl_ACSCustomData.uiACS_Custom_Atime = uiAtime;
                    sAsl_ACSCustomData.fACS_Custom_TristimulusX = fTristimulusValueX;
                    sAsl_ACSCustomData.fACS_Custom_TristimulusY = fTristimulusValueY;
                    sAsl_ACSCustomData.fACS_Custom_TristimulusZ = fTristimulusValueZ;
                    sAsl_ACSCustomData.uiACS_Custom_ColorX = uiColorValue_X;
                    sAsl_ACSCustomData.uiACS_Custom_ColorY = uiColorValue_Y;
                    sAsl_ACSCustomData.uiACS_Custom_ColorZ = uiColorValue_Z;
                    sAsl_ACSCustomData.uiACS_Custom_Ir1 = uiIR_1;
                    sAsl_ACSCustomData.uiACS_Custom_Ir2 = uiIR_2;
                    sAsl_ACSCustomData.uiACS_Custom_SamplingPeriod = uiSamplingPeriod;
                    sAsl_ACSCustomData.fACS_Custom_Kx = fKxTristimulus;
                    sAsl_ACSCustomData.fACS_Custom_Ky = fKyTristimulus;
                    sAsl_ACSCustomData.fACS_Custom_Kz = fKzTristimulus;
                    sAsl_ACSCustomData.fACS_Custom_Kir1 = fKir1Tristimulus;
                    sAsl_ACSCustomData.fACS_Custom_LuxGain = fLuxGain;
                    sAsl_ACSCustomData.uiACS_Custom_CalibStatus = uiCalibrationStatus;
                    sAsl_ACSCustomData.uiACS_Custom_CSDFlag = CSDFlag;
                    // The reading-time condition is checked again, so the CSD fields are filled
                    // exactly when they were read and otherwise keep the zeros from new().
                    if ((uint)ASL_CSD_FLAG.eALS_EGISVISON_V1 == sAsl_ACSCustomData.uiACS_Custom_CSDFlag)
                    {
                        sAsl_ACSCustomData.uiACS_Custom_CSD_0 = CSD_0;
                        sAsl_ACSCustomData.uiACS_Custom_CSD_1 = CSD_1;
                        sAsl_ACSCustomData.uiACS_Custom_CSD_2 = CSD_2;
                        sAsl_ACSCustomData.uiACS_Custom_CSD_3 = CSD_3;
                    }
                    sAsl_ACSCustomData.uiACS_Custom_CSDOffsetValidFlag = CSDOffsetValidFlag;
                    // Same bit 0 test as during reading, so the offset fields are copied only in
                    // the cases where they were fetched.
                    if (CSDOffsetValidFlag != 0)
                    {
                        if ((CSDOffsetValidFlag & 0x1) != 0)//offset0
                        {
                            // The version is stored whenever bit 0 is set, even when it is not 1.
                            sAsl_ACSCustomData.uiACS_Custom_Offset0Version = Offest0Version;
                            if (Offest0Version == 1)
                            {
                                // Copies each V1 value from the staging struct into the nested
                                // struct that travels with the event data.
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiSerialNrHigh = sAsl_ACSCustomOffset0DataV1.uiSerialNrHigh;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiSerialNrLow = sAsl_ACSCustomOffset0DataV1.uiSerialNrLow;

                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.fTriX = sAsl_ACSCustomOffset0DataV1.fTriX;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.fTriY = sAsl_ACSCustomOffset0DataV1.fTriY;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.fTriZ = sAsl_ACSCustomOffset0DataV1.fTriZ;

                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiVersion = sAsl_ACSCustomOffset0DataV1.uiVersion;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiLightType = sAsl_ACSCustomOffset0DataV1.uiLightType;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.fDUV = sAsl_ACSCustomOffset0DataV1.fDUV;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.fFlickerFreq = sAsl_ACSCustomOffset0DataV1.fFlickerFreq;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiHgLCount = sAsl_ACSCustomOffset0DataV1.uiHgLCount;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiHgHCount = sAsl_ACSCustomOffset0DataV1.uiHgHCount;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiCLRCount = sAsl_ACSCustomOffset0DataV1.uiCLRCount;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiChGainX = sAsl_ACSCustomOffset0DataV1.uiChGainX;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiChGainY = sAsl_ACSCustomOffset0DataV1.uiChGainY;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiChGainZ = sAsl_ACSCustomOffset0DataV1.uiChGainZ;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiChGainIR = sAsl_ACSCustomOffset0DataV1.uiChGainIR;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiChGainHgL = sAsl_ACSCustomOffset0DataV1.uiChGainHgL;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiChGainHgH = sAsl_ACSCustomOffset0DataV1.uiChGainHgH;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiChGainCLR = sAsl_ACSCustomOffset0DataV1.uiChGainCLR;
                                sAsl_ACSCustomData.sACS_Custom_Offset0DataV1.uiMod7Gain = sAsl_ACSCustomOffset0DataV1.uiMod7Gain;
                            }
                        }
                    }
                    sAsl_ACSCustomData.fACS_Custom_UnScaledLux = fUnScaledLux;

                    // The DEVICE_ACS_CUSTOM sub-index marks the buffer as an ASL_ACSCustomData,
                    // whose byte size goes into uiLength.
                    sSensorEventIn.uiSensorIdx = (uint)LanletraAtlHidDevices.deviceIds.ACS;
                    sSensorEventIn.uiSensorSubIdx = (uint)ASL_SensorACSidx.DEVICE_ACS_CUSTOM;
                    sSensorEventOut.uiBufferData = &sAsl_ACSCustomData;
                    sSensorEventOut.uiLength = (uint)sizeof(ASL_ACSCustomData);
                    // Same contract as in the default handler: a synchronous call under syncLock,
                    // with pointers to locals that are valid only until this method returns.
                    LanletraSensorSupportFunc.cbFunOnEvent(&sSensorEventIn, &sSensorEventOut);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSReadingChanged: Callback Done.\n",
                                                            LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex)
            {
                // A missing key or a failed conversion ends up here, so no event is sent for that
                // reading.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSReadingChanged : Exception - " + ex + "\n", 
                                LanletraSensorSupportFunc.fptrLog);
            }
            finally
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCustomACSReadingChanged: Exit!\n", 
                                                        LanletraSensorSupportFunc.fptrLog);
                // Released in finally, so the default handler is not blocked by a custom reading
                // that failed.
                Monitor.Exit(syncLock);
            }
        }
        /// <summary>
        /// Enables the one sensor chosen by uiSensorSubIdx in the ASL_ARG_IN that pInArg points to,
        /// and returns an ASL_STATUS as a uint. If that sensor's field is already set, nothing is
        /// done and success is returned. An unknown sub-index or any exception gives failure.
        /// </summary>
        public unsafe static uint LanletraEnableACS(void* pInArg)
        {
            // pInArg must point to a valid ASL_ARG_IN. It is first dereferenced in the log call,
            // which sits outside the try block.
            ASL_ARG_IN* spASL_ARGS_IN = (ASL_ARG_IN*)pInArg;
            ASL_STATUS rc = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableACS: Entry!\n", LanletraSensorSupportFunc.fptrLog);
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableACS: SensorSubIdx: " + spASL_ARGS_IN->uiSensorSubIdx + "\n", 
                                                    LanletraSensorSupportFunc.fptrLog);
            try
            {
                if (spASL_ARGS_IN->uiSensorSubIdx == (uint)ASL_SensorACSidx.DEVICE_ACS_DEFAULT)
                {
                    if (LanletraSensorACS.clDefaultACS == null)
                    {
                        // A watcher is created only while no default sensor is open. Its Added and
                        // Stopped handlers are attached before the wait, so the Added event that
                        // opens the device sets clDefaultACS.
                        LanletraSensorACS.watcherDefaultACS = DeviceInformation.CreateWatcher(LightSensor.GetDeviceSelector());
                        LanletraSensorACS.watcherDefaultACS.Added += LanletraSensorACS.OnDefaultACSAdded;
                        LanletraSensorACS.watcherDefaultACS.Stopped += LanletraSensorACS.OnDefaultACSStopped;
                        // LanletraWaitForSensor receives the watcher and a condition on the field.
                        // The field is tested again after the call returns, and a null there means
                        // the device was not opened, so failure is returned.
                        LanletraSensorSupportFunc.LanletraWaitForSensor(LanletraSensorACS.watcherDefaultACS, () => LanletraSensorACS.clDefaultACS != null);
                        if (LanletraSensorACS.clDefaultACS != null)
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableACS: clDefaultACS is not null\n", 
                                                                    LanletraSensorSupportFunc.fptrLog);
                            // The interval comes from uiACSDefaultReportInterval and is applied
                            // before ReadingChanged is attached.
                            LanletraSensorACS.clDefaultACS.ReportInterval = LanletraSensorSupportFunc.uiACSDefaultReportInterval;
                            LanletraSensorACS.clDefaultACS.ReadingChanged += LanletraSensorACS.OnDefaultACSReadingChanged;
                        }
                        else
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableACS: clDefaultACS is null\n",
                                                                    LanletraSensorSupportFunc.fptrLog);
                            rc = ASL_STATUS.eSTATUS_FAILURE;
                        }
                    }
                }
                else if (spASL_ARGS_IN->uiSensorSubIdx == (uint)ASL_SensorACSidx.DEVICE_ACS_CUSTOM)
                {
                    if (LanletraSensorACS.clCustomACS == null)
                    {
                        // The selector limits enumeration to custom sensors of the vendor-defined
                        // type held in sGUIDCustomACSDeviceVendorDefinedTypeID.
                        LanletraSensorACS.strCustomACSSelector =
                            CustomSensor.GetDeviceSelector(LanletraSensorACS.sGUIDCustomACSDeviceVendorDefinedTypeID);
                        watcherCustomACS = DeviceInformation.CreateWatcher(LanletraSensorACS.strCustomACSSelector);
                        LanletraSensorACS.watcherCustomACS.Added += LanletraSensorACS.OnCustomACSAdded;
                        LanletraSensorACS.watcherCustomACS.Stopped += LanletraSensorACS.OnCustomACSStopped;
                        // Same wait as in the default branch, here conditioned on clCustomACS.
                        LanletraSensorSupportFunc.LanletraWaitForSensor(LanletraSensorACS.watcherCustomACS, () => LanletraSensorACS.clCustomACS != null);
                        if (LanletraSensorACS.clCustomACS != null)
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableACS: clCustomACS is not null\n",
                                                                    LanletraSensorSupportFunc.fptrLog);
                            // Sets the custom interval from uiACSCustomReportInterval before
                            // readings are subscribed.
                            LanletraSensorACS.clCustomACS.ReportInterval = LanletraSensorSupportFunc.uiACSCustomReportInterval;
                            LanletraSensorACS.clCustomACS.ReadingChanged += LanletraSensorACS.OnCustomACSReadingChanged;
                        }
                        else
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableACS: clCustomACS is null\n",
                                                                    LanletraSensorSupportFunc.fptrLog);
                            rc = ASL_STATUS.eSTATUS_FAILURE;
                        }
                    }
                }
                else
                {
                    // Any sub-index other than the default or custom one is rejected without
                    // touching any state.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableACS: SensorSubIdx Not supported\n",
                                                            LanletraSensorSupportFunc.fptrLog);
                    rc = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in LanletraEnableACS : " + ex + "\n", 
                                                        LanletraSensorSupportFunc.fptrLog);
                rc = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableACS : Exit!\n", LanletraSensorSupportFunc.fptrLog);
            // The status is returned to the caller as its unsigned value.
            return (uint)rc;
        }
        /// <summary>
        /// Disables the one sensor chosen by uiSensorSubIdx. It follows the same pointer and return
        /// contract as LanletraEnableACS.
        /// </summary>
        public unsafe static uint LanletraDisableACS(void* pInArg)
        {
            ASL_ARG_IN* spASL_ARGS_IN = (ASL_ARG_IN*)pInArg;
            ASL_STATUS rc = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableACS: Entry!\n", LanletraSensorSupportFunc.fptrLog);
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableACS: SensorSubIdx: " + spASL_ARGS_IN->uiSensorSubIdx + "\n", 
                                                    LanletraSensorSupportFunc.fptrLog);
            try
            {
                if (spASL_ARGS_IN->uiSensorSubIdx == (uint)ASL_SensorACSidx.DEVICE_ACS_DEFAULT)
                {
                    // The reading handler is detached first, so no new reading events reach the
                    // callback. Setting ReportInterval to 0 asks the platform to return to the
                    // sensor's default interval.
                    if (LanletraSensorACS.clDefaultACS != null)
                    {
                        LanletraSensorACS.clDefaultACS.ReadingChanged -= LanletraSensorACS.OnDefaultACSReadingChanged;
                        LanletraSensorACS.clDefaultACS.ReportInterval = 0;
                    }
                    // The watcher is used even when the sensor field is null. If no watcher was
                    // ever created for this sub-index, this throws and the catch returns failure.
                    LanletraSensorACS.watcherDefaultACS.Added -= LanletraSensorACS.OnDefaultACSAdded;
                    LanletraSensorACS.watcherDefaultACS.Stopped -= LanletraSensorACS.OnDefaultACSStopped;
                    // Stopped is detached before Stop, so OnDefaultACSStopped does not run here
                    // and the field is cleared explicitly below. That null lets the next enable
                    // call create a new watcher.
                    LanletraSensorACS.watcherDefaultACS.Stop();
                    LanletraSensorACS.clDefaultACS = null;
                }
                else if (spASL_ARGS_IN->uiSensorSubIdx == (uint)ASL_SensorACSidx.DEVICE_ACS_CUSTOM)
                {
                    if (LanletraSensorACS.clCustomACS != null)
                    {
                        LanletraSensorACS.clCustomACS.ReadingChanged -= LanletraSensorACS.OnCustomACSReadingChanged;
                        LanletraSensorACS.clCustomACS.ReportInterval = 0;
                    }
                    // Same order as the default branch: detach readings, reset the interval,
                    // detach the watcher handlers, stop, then clear the field, because
                    // OnCustomACSStopped is no longer attached to do it.
                    LanletraSensorACS.watcherCustomACS.Added -= LanletraSensorACS.OnCustomACSAdded;
                    LanletraSensorACS.watcherCustomACS.Stopped -= LanletraSensorACS.OnCustomACSStopped;
                    LanletraSensorACS.watcherCustomACS.Stop();
                    // Clearing clCustomACS here also makes later default readings send zero
                    // chromaticity and temperature.
                    LanletraSensorACS.clCustomACS = null;
                }
                else
                {
                    // An unknown sub-index leaves both watchers untouched and reports failure.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableACS: SensorSubIdx Not supported\n",
                                                            LanletraSensorSupportFunc.fptrLog);
                    rc = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch (Exception ex)
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in LanletraDisableACS : " + ex + "\n", 
                                                        LanletraSensorSupportFunc.fptrLog);
                rc = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableACS : Exit!\n", LanletraSensorSupportFunc.fptrLog);
            return (uint)rc;
        }
    }
}
