/*
 * Exposes four magnetometer-related Windows sensors through one enable/disable pair that takes an
 * ASL_ARG_IN pointer and returns an ASL_STATUS value as a uint: the plain Magnetometer, an
 * absolute OrientationSensor, a CustomSensor of one vendor type, and a Compass. Enabling a sub
 * index creates a DeviceWatcher. Its Added handler opens the sensor and stores it in a static
 * field, and LanletraWaitForSensor runs until that field is set. The enable path then sets a 16 ms
 * report interval and hooks the ReadingChanged handler. Each ReadingChanged handler copies the
 * reading into a per-sensor ASL struct and passes it to LanletraSensorSupportFunc.cbFunOnEvent
 * under a shared lock, tagged with MAG_SENSOR_IDX and the sub index. Disabling unhooks the
 * handler, detaches and stops the watcher, and clears the field, so a later enable starts over
 * with a new watcher.
 */
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Windows.Foundation;
using Windows.Devices.Sensors.Custom;

namespace DalveMex
{
    /// <summary>
    /// All state is static, so the process has one sensor and one watcher per sub index. The static
    /// fields are the only link between the synchronous enable/disable entry points and the
    /// asynchronous watcher and reading callbacks.
    /// </summary>
    class LanletraSensorMag
    {
        /*Mag - Default Sensor Support*/
        static private Magnetometer clDefaultMag = null;
        /// <summary>
        /// Watcher whose Added event fills clDefaultMag. It is kept so LanletraDisableMag can
        /// detach its handlers and stop it, and it stays null until the default sub index is first
        /// enabled.
        /// </summary>
        static private DeviceWatcher watcherDefaultMag = null;

        /*Mag - Rotation Vector Sensor Support*/
        static private OrientationSensor clRotVectorMag = null;
        /// <summary>
        /// Watcher for the absolute orientation sensor, kept for teardown in the same way as
        /// watcherDefaultMag.
        /// </summary>
        static private DeviceWatcher watcherRotVectorMag = null;

        /*Mag - Raw Custom Sensor Support*/
        static private CustomSensor clRawCustomMag = null;
        /// <summary>
        /// Watcher for the vendor custom sensor, created from strRawCustomMagSelector on enable.
        /// </summary>
        static private DeviceWatcher watcherRawCustomMag = null;
        /// <summary>
        /// Device selector string built from the vendor type id on each enable of the raw-custom
        /// sub index; it is read only right after it is built.
        /// </summary>
        static private string strRawCustomMagSelector = null;
        /// <summary>
        /// Vendor-defined type id handed to CustomSensor.GetDeviceSelector, so the raw-custom
        /// watcher only reports custom sensors declaring this type.
        /// </summary>
        static private Guid sGUIDRawCustomMagDeviceVendorDefinedTypeID = new Guid("597E1AA2-BD3A-433A-84BF-0645F1260504");

        /*Mag - Compass Sensor Support*/
        static private Compass clCompassMag = null;
        /// <summary>
        /// Watcher for the Compass device, kept for teardown in the same way as the others.
        /// </summary>
        static private DeviceWatcher watcherCompassMag = null;

        /// <summary>
        /// Held by every ReadingChanged handler around building and forwarding its payload, so at
        /// most one of the four handlers is inside cbFunOnEvent at a time, even when readings
        /// arrive on different threads.
        /// </summary>
        static object syncLock = new object();

        /***************** Mag APIs - Callback functions ************************/
        /* Mag - DefaultSensor Callback functions */
        public static void OnDefaultMagStopped(DeviceWatcher watcher, Object magDefaultSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagStopped : Entry! \n",LanletraSensorSupportFunc.fptrLog);
                // Runs when the watcher reaches the Stopped state. With the field null, the next
                // LanletraEnableMag call for this sub index builds a fresh watcher instead of
                // skipping the setup.
                clDefaultMag = null;
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultMagStopped : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagStopped : Exit! \n",LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Raised by the watcher for each matching device. Being async void, the watcher does not
        /// wait for FromIdAsync, and any exception is only logged. When several devices match, each
        /// call overwrites clDefaultMag and the last one to finish is kept.
        /// </summary>
        public async static void OnDefaultMagAdded(DeviceWatcher watcher, DeviceInformation magDefaultSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagAdded : Entry! \n",LanletraSensorSupportFunc.fptrLog);
                // The predicate passed to LanletraWaitForSensor in the enable path becomes true as
                // soon as this assignment stores a non-null sensor.
                clDefaultMag = await Magnetometer.FromIdAsync(magDefaultSensorDevice.Id);
                if (clDefaultMag != null)
                {
                    // The reading returned here is discarded; samples reach the host only through
                    // OnDefaultMagReadingChanged once the enable path subscribes it.
                    clDefaultMag.GetCurrentReading();
                }
                else {
                    // A null result leaves the field null, so the enable path's check after the
                    // wait reports eSTATUS_FAILURE.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagAdded : clDefaultMag is null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnDefaultMagAdded : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagAdded : Exit! \n",LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Forwards one magnetometer sample to the host callback. A reading that arrives after
        /// LanletraDisableMag cleared clDefaultMag finds the field null and is dropped without a
        /// callback.
        /// </summary>
        unsafe private static void OnDefaultMagReadingChanged(Magnetometer sender, MagnetometerReadingChangedEventArgs magData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagReadingChanged : Entry! \n",LanletraSensorSupportFunc.fptrLog);
            // Taken before the try, and released in the finally block, so one sample is fully
            // built and delivered before another handler can start.
            System.Threading.Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN stArgIn = new ASL_ARG_IN();
                ASL_ARG_OUT stArgOut = new ASL_ARG_OUT();
                ASL_MagDefaultData DefaultData = new ASL_MagDefaultData();
                float x = 0.0f; float y = 0.0f; float z = 0.0f;
                uint uiDirectionalAccuracy = 0;

                if (clDefaultMag != null)
                {
                    // Each axis is rounded to five decimals before narrowing to float; for example
                    // 23.4567891 becomes 23.45679.
                    x = (float)Math.Round(magData.Reading.MagneticFieldX,5);
                    y = (float)Math.Round(magData.Reading.MagneticFieldY,5);
                    z = (float)Math.Round(magData.Reading.MagneticFieldZ,5);
                    // DirectionalAccuracy is an enum, and the host receives its underlying numeric
                    // value.
                    uiDirectionalAccuracy = (uint)magData.Reading.DirectionalAccuracy;
                    DefaultData.fMag_Default_X = x;
                    DefaultData.fMag_Default_Y = y;
                    DefaultData.fMag_Default_Z = z;
                    DefaultData.uiMag_Default_DirectionalAccuracy = uiDirectionalAccuracy;
                    // The sensor index and sub index together tell the host which payload layout
                    // uiBufferData points at.
                    stArgIn.uiSensorIdx = (uint)SENSOR_IDX.MAG_SENSOR_IDX;
                    stArgIn.uiSensorSubIdx = (uint)MAG_SUB_IDX.MAG_DEFAULT_SENSOR_IDX;
                    // This points at a stack local, which is valid only until this method returns,
                    // so the host must copy the data during cbFunOnEvent.
                    stArgOut.uiBufferData = &DefaultData;
                    // Byte size of the payload struct, sent alongside the sub index that names its
                    // layout.
                    stArgOut.uiLength = (uint)sizeof(ASL_MagDefaultData);
                    LanletraSensorSupportFunc.cbFunOnEvent(&stArgIn, &stArgOut);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagReadingChanged: Callback Done.\n",LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagReadingChanged : Exception - " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            finally {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnDefaultMagReadingChanged : Exit! \n",LanletraSensorSupportFunc.fptrLog);
                // Releasing in finally keeps the lock from staying held when reading the sample or
                // the host callback throws, which would otherwise block all four handlers.
                System.Threading.Monitor.Exit(syncLock);
            }
        }

        /* Mag - Rotation Vector Sensor Callback functions */
        public static void OnRotVectorMagStopped(DeviceWatcher watcher, Object magDefaultSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagStopped : Entry! \n",LanletraSensorSupportFunc.fptrLog);
                // Cleared so the next enable of the rotation-vector sub index creates a new
                // watcher.
                clRotVectorMag = null;
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnRotVectorMagStopped : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagStopped : Exit! \n",LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Same pattern as OnDefaultMagAdded, opening the OrientationSensor whose id the
        /// absolute-reading selector matched. Completion of this call satisfies the wait predicate
        /// in the enable path.
        /// </summary>
        public async static void OnRotVectorMagAdded(DeviceWatcher watcher, DeviceInformation magRotVectorSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagAdded : Entry! \n",LanletraSensorSupportFunc.fptrLog);
                // Each matching device overwrites the field, so with several absolute orientation
                // sensors the last one opened is used.
                clRotVectorMag = await OrientationSensor.FromIdAsync(magRotVectorSensorDevice.Id);
                if (clRotVectorMag != null)
                {
                    clRotVectorMag.GetCurrentReading();
                }
                else {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagAdded : clRotVectorMag is null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnRotVectorMagAdded : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagAdded : Exit! \n",LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Sends the orientation quaternion and yaw accuracy. The declination and rotation angle
        /// fields always go out as 0, because nothing in this handler assigns those locals after
        /// their initialisation.
        /// </summary>
        unsafe private static void OnRotVectorMagReadingChanged(OrientationSensor sender, OrientationSensorReadingChangedEventArgs magData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagReadingChanged : Entry! \n",LanletraSensorSupportFunc.fptrLog);
            System.Threading.Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN stArgIn = new ASL_ARG_IN();
                ASL_ARG_OUT stArgOut = new ASL_ARG_OUT();
                ASL_MagRotVectorData RotVectorData = new ASL_MagRotVectorData();
                float fQuatW = 0; float fQuatX = 0; float fQuatY = 0; float fQuatZ = 0;
                uint uiYawAccuracy = 0; int iDeclinationAngle = 0; int iRotationAngle = 0;

                if (clRotVectorMag != null)
                {
                    // Quaternion components are already floats, so unlike the default magnetometer
                    // path they are passed through without rounding.
                    fQuatW = magData.Reading.Quaternion.W;
                    fQuatX = magData.Reading.Quaternion.X;
                    fQuatY = magData.Reading.Quaternion.Y;
                    fQuatZ = magData.Reading.Quaternion.Z;
                    // YawAccuracy is a MagnetometerAccuracy enum, cast to its numeric value.
                    uiYawAccuracy = (uint)magData.Reading.YawAccuracy;
                    RotVectorData.fMag_RotVector_QuatW = fQuatW;
                    RotVectorData.fMag_RotVector_QuatX = fQuatX;
                    RotVectorData.fMag_RotVector_QuatY = fQuatY;
                    RotVectorData.fMag_RotVector_QuatZ = fQuatZ;
                    RotVectorData.uiMag_RotVector_Accuracy = uiYawAccuracy;
                    RotVectorData.iMag_RotVector_DeclinationAngle = iDeclinationAngle;
                    RotVectorData.iMag_RotVector_RotationAngle = iRotationAngle;
                    stArgIn.uiSensorIdx = (uint)SENSOR_IDX.MAG_SENSOR_IDX;
                    // The sub index distinguishes this payload from the raw-custom one, which also
                    // carries a quaternion.
                    stArgIn.uiSensorSubIdx = (uint)MAG_SUB_IDX.MAG_ROT_VECTOR_IDX;
                    stArgOut.uiBufferData = &RotVectorData;
                    stArgOut.uiLength = (uint)sizeof(ASL_MagRotVectorData);
                    LanletraSensorSupportFunc.cbFunOnEvent(&stArgIn, &stArgOut);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagReadingChanged: Callback Done.\n",LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagReadingChanged : Exception - " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            finally {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRotVectorMagReadingChanged : Exit! \n",LanletraSensorSupportFunc.fptrLog);
                // Released in finally for the same reason as in the default handler.
                System.Threading.Monitor.Exit(syncLock);
            }
        }

        /* Mag - Raw-Custom Sensor Callback functions */
        public static void OnRawCustomMagStopped(DeviceWatcher watcher, Object magRawCustomSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagStopped : Entry! \n",LanletraSensorSupportFunc.fptrLog);
                // Cleared so the next enable of the raw-custom sub index rebuilds the selector and
                // the watcher.
                clRawCustomMag = null;
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnRawCustomMagStopped : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagStopped : Exit! \n",LanletraSensorSupportFunc.fptrLog);
       }

        public async static void OnRawCustomMagAdded(DeviceWatcher watcher, DeviceInformation magRawCustomSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagAdded : Entry! \n",LanletraSensorSupportFunc.fptrLog);
                // The device id comes from a watcher filtered by the vendor type id, so
                // FromIdAsync opens that custom sensor.
                clRawCustomMag = await CustomSensor.FromIdAsync(magRawCustomSensorDevice.Id);
                if (clRawCustomMag != null)
                {
                    clRawCustomMag.GetCurrentReading();
                }
                else {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagAdded : clRawCustomMag is null\n",LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnRawCustomMagAdded : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagAdded : Exit! \n",LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Forwards the vendor properties of the custom sensor. Values are read from
        /// sender.GetCurrentReading() rather than from the event args, so the payload reflects the
        /// sensor's latest reading at the time the handler runs, after waiting for the lock.
        /// </summary>
        unsafe private static void OnRawCustomMagReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs magData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagReadingChanged : Entry!\n",LanletraSensorSupportFunc.fptrLog);
            System.Threading.Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN stArgIn = new ASL_ARG_IN();
                ASL_ARG_OUT stArgOut = new ASL_ARG_OUT();
                ASL_MagRawCustomData DefCustData = new ASL_MagRawCustomData();
                UInt64 uiMagMp2Timestamp = 0;
                float fQuatW = 0; float fQuatX = 0; float fQuatY = 0; float fQuatZ = 0;
                float fAccurInPercentage = 0;
                uint uiMagAccuracy = 0; uint uiCalibStatus = 0;
                int iMagX = 0; int iMagY = 0; int iMagZ = 0; int iDeclinationAngle = 0; int iRotationAngle = 0;

                if(clRawCustomMag != null)
                {
                    CustomSensorReading crReading = sender.GetCurrentReading();
                    // Each value is looked up by a key from LanletraSensorSupportFunc. If a key is
                    // missing from Properties, the lookup throws, the catch logs it, and no
                    // callback is made for that reading.
                    uiMagMp2Timestamp = Convert.ToUInt64(crReading.Properties[LanletraSensorSupportFunc.CustomKey_Mp2Timestamp]);
                    // CustomKey entries 0 to 11 are read in order into X, Y, Z, accuracy,
                    // quaternion W/X/Y/Z, accuracy percentage, declination, rotation and
                    // calibration status. Reordering that array changes which struct field gets
                    // which property.
                    iMagX = Convert.ToInt32(crReading.Properties[LanletraSensorSupportFunc.CustomKey[0]]);
                    iMagY = Convert.ToInt32(crReading.Properties[LanletraSensorSupportFunc.CustomKey[1]]);
                    // If a property arrives as a floating value, Convert.ToInt32 rounds it to the
                    // nearest integer with ties to even; for example 2.5 becomes 2 and 3.5 becomes
                    // 4.
                    iMagZ = Convert.ToInt32(crReading.Properties[LanletraSensorSupportFunc.CustomKey[2]]);
                    uiMagAccuracy = Convert.ToUInt32(crReading.Properties[LanletraSensorSupportFunc.CustomKey[3]]);
                    fQuatW = Convert.ToSingle(crReading.Properties[LanletraSensorSupportFunc.CustomKey[4]]);
                    fQuatX = Convert.ToSingle(crReading.Properties[LanletraSensorSupportFunc.CustomKey[5]]);
                    fQuatY = Convert.ToSingle(crReading.Properties[LanletraSensorSupportFunc.CustomKey[6]]);
                    fQuatZ = Convert.ToSingle(crReading.Properties[LanletraSensorSupportFunc.CustomKey[7]]);
                    fAccurInPercentage = Convert.ToSingle(crReading.Properties[LanletraSensorSupportFunc.CustomKey[8]]);
                    iDeclinationAngle = Convert.ToInt32(crReading.Properties[LanletraSensorSupportFunc.CustomKey[9]]);
                    iRotationAngle = Convert.ToInt32(crReading.Properties[LanletraSensorSupportFunc.CustomKey[10]]);
                    uiCalibStatus = Convert.ToUInt32(crReading.Properties[LanletraSensorSupportFunc.CustomKey[11]]);
                    // Every local is copied into the struct only after all thirteen lookups
                    // succeed, so the host never receives a partly filled payload.
                    DefCustData.uiMag_RawCustom_MagMp2Timestamp = uiMagMp2Timestamp;
                    DefCustData.iMag_RawCustom_X = iMagX;
                    DefCustData.iMag_RawCustom_Y = iMagY;
                    DefCustData.iMag_RawCustom_Z = iMagZ;
                    DefCustData.uiMag_RawCustom_MagAccuracy = uiMagAccuracy;
                    DefCustData.fMag_RawCustom_QuatW = fQuatW;
                    DefCustData.fMag_RawCustom_QuatX = fQuatX;
                    DefCustData.fMag_RawCustom_QuatY = fQuatY;
                    DefCustData.fMag_RawCustom_QuatZ = fQuatZ;
                    DefCustData.fMag_RawCustom_AccurInPercentage = fAccurInPercentage;
                    DefCustData.iMag_RawCustom_DeclinationAngle = iDeclinationAngle;
                    DefCustData.iMag_RawCustom_RotationAngle = iRotationAngle;
                    DefCustData.uiMag_RawCustom_CalibStatus = uiCalibStatus;
                    stArgIn.uiSensorIdx = (uint)SENSOR_IDX.MAG_SENSOR_IDX;
                    stArgIn.uiSensorSubIdx = (uint)MAG_SUB_IDX.MAG_RAW_CUSTOM_IDX;
                    // As in the other handlers, the pointer targets a stack local that is valid
                    // only for the duration of cbFunOnEvent.
                    stArgOut.uiBufferData = &DefCustData;
                    stArgOut.uiLength = (uint)sizeof(ASL_MagRawCustomData);
                    LanletraSensorSupportFunc.cbFunOnEvent(&stArgIn, &stArgOut);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagReadingChanged: Callback Done.\n",LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagReadingChanged : Exception - " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            finally {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnRawCustomMagReadingChanged: Exit!\n",LanletraSensorSupportFunc.fptrLog);
                // Released in finally, so a failed property lookup does not block the other
                // handlers.
                System.Threading.Monitor.Exit(syncLock);
            }
        }

       /* Mag - Compass Sensor Callback functions */
        public static void OnCompassMagStopped(DeviceWatcher watcher, Object magCompassSensorDeviceObj)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagStopped : Entry! \n",LanletraSensorSupportFunc.fptrLog);
                // Cleared so the next enable of the compass sub index creates a new watcher.
                clCompassMag = null;
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnCompassMagStopped : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagStopped : Exit! \n",LanletraSensorSupportFunc.fptrLog);
        }

        public async static void OnCompassMagAdded(DeviceWatcher watcher, DeviceInformation magCompassSensorDevice)
        {
            try
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagAdded : Entry! \n",LanletraSensorSupportFunc.fptrLog);
                // Same pattern as OnDefaultMagAdded; the last matching compass to finish opening
                // is the one kept.
                clCompassMag = await Compass.FromIdAsync(magCompassSensorDevice.Id);
                if (clCompassMag != null)
                {
                    clCompassMag.GetCurrentReading();
                }
                else {
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagAdded : clCompassMag is null\n", LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in OnCompassMagAdded : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagAdded : Exit! \n",LanletraSensorSupportFunc.fptrLog);
        }

        /// <summary>
        /// Sends the magnetic-north and true-north headings. Unlike the other handlers, it reads
        /// from the event args' reading rather than from a fresh GetCurrentReading call.
        /// </summary>
        unsafe private static void OnCompassMagReadingChanged(Compass sender, CompassReadingChangedEventArgs compassData)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagReadingChanged : Entry! \n",LanletraSensorSupportFunc.fptrLog);
            System.Threading.Monitor.Enter(syncLock);
            try
            {
                ASL_ARG_IN stArgIn = new ASL_ARG_IN();
                ASL_ARG_OUT stArgOut = new ASL_ARG_OUT();
                ASL_MagCompassData CompassData = new ASL_MagCompassData();
                float fMagNorth = 0.0f; float fTrueNorth = 0.0f;
                if (clCompassMag != null)
                {
                    // HeadingMagneticNorth is a double in degrees; Convert.ToSingle narrows it to
                    // float.
                    fMagNorth = Convert.ToSingle(compassData.Reading.HeadingMagneticNorth);
                    // HeadingTrueNorth is a nullable double that is null when no true-north
                    // heading is available. fTrueNorth then stays 0, so the host sees 0 both for a
                    // missing value and for a heading of exactly 0 degrees.
                    if (compassData.Reading.HeadingTrueNorth != null)
                    {
                        fTrueNorth = Convert.ToSingle(compassData.Reading.HeadingTrueNorth);
                    }
                    CompassData.fMag_Compass_MagneticNorth = fMagNorth;
                    CompassData.fMag_Compass_TrueNorth = fTrueNorth;
                    stArgIn.uiSensorIdx = (uint)SENSOR_IDX.MAG_SENSOR_IDX;
                    stArgIn.uiSensorSubIdx = (uint)MAG_SUB_IDX.MAG_COMPASS_IDX;
                    stArgOut.uiBufferData = &CompassData;
                    stArgOut.uiLength = (uint)sizeof(ASL_MagCompassData);
                    LanletraSensorSupportFunc.cbFunOnEvent(&stArgIn, &stArgOut);
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagReadingChanged: Callback Done.\n",LanletraSensorSupportFunc.fptrLog);
                }
            }
            catch (Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagReadingChanged : Exception - " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
            }
            finally {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("OnCompassMagReadingChanged : Exit! \n",LanletraSensorSupportFunc.fptrLog);
                // Released in finally, matching the Enter taken before the try.
                System.Threading.Monitor.Exit(syncLock);
            }
        }
        /// <summary>
        /// The pointer must reference a valid ASL_ARG_IN, because uiSensorSubIdx is read for
        /// logging before the try block. Only the sub index is used. The method returns
        /// eSTATUS_SUCCESS as a uint when the requested sensor is running or already was, and
        /// eSTATUS_FAILURE otherwise.
        /// </summary>
        unsafe public static uint LanletraEnableMag(void* pInArg)
        {
            ASL_ARG_IN* stArgIn = (ASL_ARG_IN*)pInArg;
            ASL_STATUS status = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: Entry!\n",LanletraSensorSupportFunc.fptrLog);
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: SensorSubIdx: " + stArgIn->uiSensorSubIdx.ToString() + "\n", LanletraSensorSupportFunc.fptrLog);
            try
            {
                /*Enable Default Mag Device*/
                if (MAG_SUB_IDX.MAG_DEFAULT_SENSOR_IDX == ((MAG_SUB_IDX)stArgIn->uiSensorSubIdx))
                {
                    // When the sensor is already open, the branch is skipped and success is
                    // returned, so repeated enables add neither a second watcher nor a second
                    // ReadingChanged subscription.
                    if (clDefaultMag == null)
                    {
                        watcherDefaultMag = DeviceInformation.CreateWatcher(Magnetometer.GetDeviceSelector());
                        // The predicate given to LanletraWaitForSensor reads the field that
                        // OnDefaultMagAdded sets, so both handlers are attached before the watcher
                        // is passed to that call.
                        watcherDefaultMag.Added += OnDefaultMagAdded;
                        watcherDefaultMag.Stopped += OnDefaultMagStopped;
                        LanletraSensorSupportFunc.LanletraWaitForSensor(watcherDefaultMag, () => clDefaultMag != null);
                        // Still null here means the Added handler did not store a sensor; the
                        // watcher stays in watcherDefaultMag with its handlers attached until
                        // disable detaches them.
                        if (clDefaultMag == null)
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: clDefaultMag is null\n",LanletraSensorSupportFunc.fptrLog);
                            status = ASL_STATUS.eSTATUS_FAILURE;
                        }
                        else {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: clDefaultMag is not null\n", LanletraSensorSupportFunc.fptrLog);
                            // ReportInterval is in milliseconds, so 16 asks for roughly 62
                            // readings a second (1000 / 16 = 62.5).
                            clDefaultMag.ReportInterval = 16;
                            // Subscribed only after the interval is set, so the first delivered
                            // readings already use the requested rate.
                            clDefaultMag.ReadingChanged += OnDefaultMagReadingChanged;
                        }
                    }
                }
                /*Enable MagRotVector Mag Device*/
                else if (MAG_SUB_IDX.MAG_ROT_VECTOR_IDX == ((MAG_SUB_IDX)stArgIn->uiSensorSubIdx))
                {
                    // Same flow as the default branch, applied to the orientation sensor fields.
                    if (clRotVectorMag == null)
                    {
                        // The Absolute reading type selects orientation sensors whose fusion
                        // includes the magnetometer, as opposed to relative ones.
                        watcherRotVectorMag = DeviceInformation.CreateWatcher(OrientationSensor.GetDeviceSelector(Windows.Devices.Sensors.SensorReadingType.Absolute));
                        watcherRotVectorMag.Added += OnRotVectorMagAdded;
                        watcherRotVectorMag.Stopped += OnRotVectorMagStopped;
                        LanletraSensorSupportFunc.LanletraWaitForSensor(watcherRotVectorMag, () => clRotVectorMag != null);
                        if (clRotVectorMag == null)
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: clRotVectorMag is null\n",LanletraSensorSupportFunc.fptrLog);
                            status = ASL_STATUS.eSTATUS_FAILURE;
                        }
                        else {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: clRotVectorMag is not null\n", LanletraSensorSupportFunc.fptrLog);
                            clRotVectorMag.ReportInterval = 16;
                            clRotVectorMag.ReadingChanged += OnRotVectorMagReadingChanged;
                        }
                    }
                }
                /* Enable MagRawCustom Mag Device*/
                else if (MAG_SUB_IDX.MAG_RAW_CUSTOM_IDX == ((MAG_SUB_IDX)stArgIn->uiSensorSubIdx))
                {
                    // A non-null clRawCustomMag means the sensor is already streaming, so nothing
                    // is rebuilt.
                    if (clRawCustomMag == null)
                    {
                        // Rebuilt on every enable from the vendor GUID, so only custom sensors of
                        // that type are watched.
                        strRawCustomMagSelector = CustomSensor.GetDeviceSelector(sGUIDRawCustomMagDeviceVendorDefinedTypeID);
                        watcherRawCustomMag = DeviceInformation.CreateWatcher(strRawCustomMagSelector);
                        watcherRawCustomMag.Added += OnRawCustomMagAdded;
                        watcherRawCustomMag.Stopped += OnRawCustomMagStopped;
                        LanletraSensorSupportFunc.LanletraWaitForSensor(watcherRawCustomMag, () => clRawCustomMag != null);
                        if (clRawCustomMag == null)
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: clRawCustomMag is null\n",LanletraSensorSupportFunc.fptrLog);
                            status = ASL_STATUS.eSTATUS_FAILURE;
                        }
                        else {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: clRawCustomMag is not null\n", LanletraSensorSupportFunc.fptrLog);
                            clRawCustomMag.ReportInterval = 16;
                            clRawCustomMag.ReadingChanged += OnRawCustomMagReadingChanged;
                        }
                    }
                }
                /*Enable Compass Mag Device*/
                else if (MAG_SUB_IDX.MAG_COMPASS_IDX == ((MAG_SUB_IDX)stArgIn->uiSensorSubIdx))
                {
                    // Same flow for the Compass fields.
                    if (clCompassMag == null)
                    {
                        watcherCompassMag = DeviceInformation.CreateWatcher(Compass.GetDeviceSelector());
                        watcherCompassMag.Added += OnCompassMagAdded;
                        watcherCompassMag.Stopped += OnCompassMagStopped;
                        LanletraSensorSupportFunc.LanletraWaitForSensor(watcherCompassMag, () => clCompassMag != null);
                        if (clCompassMag == null)
                        {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: clCompassMag is null\n", LanletraSensorSupportFunc.fptrLog);
                            status = ASL_STATUS.eSTATUS_FAILURE;
                        }
                        else {
                            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: clCompassMag is not null\n", LanletraSensorSupportFunc.fptrLog);
                            clCompassMag.ReportInterval = 16;
                            clCompassMag.ReadingChanged += OnCompassMagReadingChanged;
                        }
                    }
                }
                /* SensorSubIdx not supported */
                else {
                    // Any other sub index value, including ones outside MAG_SUB_IDX, returns
                    // failure without touching any state.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag: SensorSubIdx Not supported\n",LanletraSensorSupportFunc.fptrLog);
                    status = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch(Exception ex) {
                // Exceptions from watcher creation or the wait are logged and reported as failure.
                // Fields set before the throw keep their values.
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in LanletraEnableMag : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
                status = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraEnableMag : Exit!\n",LanletraSensorSupportFunc.fptrLog);
            return (uint)status;
        }

        /// <summary>
        /// Reverses LanletraEnableMag for one sub index: it stops reading events, detaches and
        /// stops the watcher, and clears the sensor field so the next enable starts from scratch.
        /// </summary>
        unsafe public static uint LanletraDisableMag(void* pInArg)
        {
            ASL_ARG_IN* stArgIn = (ASL_ARG_IN*)pInArg;
            ASL_STATUS status = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableMag: Entry!\n",LanletraSensorSupportFunc.fptrLog);
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableMag: SensorSubIdx: " + stArgIn->uiSensorSubIdx.ToString() + "\n", LanletraSensorSupportFunc.fptrLog);
            try
            {
                /*Disable Default Mag Device*/
                if (MAG_SUB_IDX.MAG_DEFAULT_SENSOR_IDX == ((MAG_SUB_IDX)stArgIn->uiSensorSubIdx))
                {
                    // The sensor may already be null if enable failed or the Stopped handler
                    // cleared it; the watcher teardown below runs either way.
                    if (clDefaultMag != null)
                    {
                        clDefaultMag.ReadingChanged -= OnDefaultMagReadingChanged;
                        // A ReportInterval of 0 returns the sensor to its default reporting
                        // interval.
                        clDefaultMag.ReportInterval = 0;
                    }
                    // If this sub index was never enabled, watcherDefaultMag is null, the
                    // dereference throws, and the catch turns it into eSTATUS_FAILURE.
                    watcherDefaultMag.Added -= OnDefaultMagAdded;
                    watcherDefaultMag.Stopped -= OnDefaultMagStopped;
                    // The handlers are removed before Stop, so OnDefaultMagStopped is not called
                    // for this stop; the field is cleared on the next line instead.
                    watcherDefaultMag.Stop();
                    clDefaultMag = null;
                }
                /*Disable MagRotVector Mag Device*/
                else if (MAG_SUB_IDX.MAG_ROT_VECTOR_IDX == ((MAG_SUB_IDX)stArgIn->uiSensorSubIdx))
                {
                    if (clRotVectorMag != null)
                    {
                        clRotVectorMag.ReadingChanged -= OnRotVectorMagReadingChanged;
                        clRotVectorMag.ReportInterval = 0;
                    }
                    // The same teardown order applies: unhook the handlers, stop the watcher, then
                    // clear the sensor reference.
                    watcherRotVectorMag.Added -= OnRotVectorMagAdded;
                    watcherRotVectorMag.Stopped -= OnRotVectorMagStopped;
                    watcherRotVectorMag.Stop();
                    clRotVectorMag = null;
                }
                /* Disable MagRawCustom Mag Device*/
                else if (MAG_SUB_IDX.MAG_RAW_CUSTOM_IDX == ((MAG_SUB_IDX)stArgIn->uiSensorSubIdx))
                {
                    if (clRawCustomMag != null)
                    {
                        clRawCustomMag.ReadingChanged -= OnRawCustomMagReadingChanged;
                        clRawCustomMag.ReportInterval = 0;
                    }
                    // Detached before Stop, so OnRawCustomMagStopped does not run here and the
                    // explicit null assignment that follows does its work.
                    watcherRawCustomMag.Added -= OnRawCustomMagAdded;
                    watcherRawCustomMag.Stopped -= OnRawCustomMagStopped;
                    watcherRawCustomMag.Stop();
                    clRawCustomMag = null;
                }
                /*Disable Compass Mag Device*/
                else if (MAG_SUB_IDX.MAG_COMPASS_IDX == ((MAG_SUB_IDX)stArgIn->uiSensorSubIdx))
                {
                    if (clCompassMag != null)
                    {
                        clCompassMag.ReadingChanged -= OnCompassMagReadingChanged;
                        clCompassMag.ReportInterval = 0;
                    }
                    // A compass sub index that was never enabled leaves watcherCompassMag null,
                    // which ends in the catch with a failure status.
                    watcherCompassMag.Added -= OnCompassMagAdded;
                    watcherCompassMag.Stopped -= OnCompassMagStopped;
                    watcherCompassMag.Stop();
                    clCompassMag = null;
                }
                /* SensorSubIdx not supported */
                else {
                    // Unknown sub indexes change nothing and report failure, mirroring
                    // LanletraEnableMag.
                    LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableMag: SensorSubIdx Not supported\n",LanletraSensorSupportFunc.fptrLog);
                    status = ASL_STATUS.eSTATUS_FAILURE;
                }
            }
            catch(Exception ex) {
                LanletraSensorSupportFunc.LanletraLogDebugMessage("Exception in LanletraDisableMag : " + ex + "\n",LanletraSensorSupportFunc.fptrLog);
                // Failures partway through leave the remaining teardown steps for that sub index
                // undone.
                status = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraSensorSupportFunc.LanletraLogDebugMessage("LanletraDisableMag : Exit!\n",LanletraSensorSupportFunc.fptrLog);
            return (uint)status;
        }
    }
}
