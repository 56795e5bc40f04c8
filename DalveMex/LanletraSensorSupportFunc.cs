/*
 * Routes sensor requests, given as raw ASL_ARG_IN pointers, to the per-sensor classes by
 * uiSensorIdx and returns their status as a uint. One static bitmask per sensor type records which
 * sub-indices were enabled successfully. Enable sets a bit, disable and uninitialize clear it, and
 * the data request and disable refuse a sub-index whose bit is clear. LanletraLibInitialize stores
 * the log stream, event callback and additional-info pointer that the other calls share, so calls
 * made before it log nothing. LanletraLibUninitialize walks the masks to disable whatever is still
 * on, and LanletraWaitForSensor gives callers a bounded wait on a DeviceWatcher.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using Windows.Devices.Enumeration;
namespace DalveMex
{    
    public class LanletraSensorSupportFunc
    {
        /* Track the status of enabled sensors*/        
        static UInt32 uiIsAccelEnabled;        
        /// <summary>
        /// Like uiIsAccelEnabled, each of these masks has bit n set while sub-index n of that
        /// sensor type is enabled. For example, accel sub-indices 0 and 2 enabled gives 0x5. A bit
        /// is set only after the sensor class reports success, and cleared only after a successful
        /// disable.
        /// </summary>
        static UInt32 uiIsGyroEnabled;        
        static UInt32 uiIsMagEnabled;        
        static UInt32 uiIsSRAEnabled;
        static UInt32 uiIsACSEnabled;
        static UInt32 uiIsProximityEnabled;
        static UInt32 uiIsGyro2Enabled;
        static UInt32 uiIsVirtualCustomEnabled;
        /// <summary>
        /// Lock object used only by LanletraLogDebugMessage, so that writes from different threads
        /// land as whole messages rather than interleaved bytes.
        /// </summary>
        private static object syncObj = new object();
        /// <summary>
        /// Unmanaged pointer stored by LanletraLibInitialize and set back to null by
        /// LanletraLibUninitialize; nothing in this class dereferences it.
        /// </summary>
        public unsafe static ASL_ADDITIONAL_INFO* psAdditionalData = null;
        /// <summary>
        /// Stream passed to every log call here; while it is null, LanletraLogDebugMessage takes
        /// the lock and writes nothing.
        /// </summary>
        public static FileStream fptrLog = null;
        /// <summary>
        /// Callback stored by LanletraLibInitialize; LanletraLibUninitialize clears it only when
        /// every sensor mask has reached zero.
        /// </summary>
        public static CBOnEvent cbFunOnEvent = null;
        /* Report interval (ms) of the default and the custom ACS sensor */
        public static uint uiACSDefaultReportInterval = 16;
        /// <summary>
        /// Public and not readonly, so code outside this class can change either interval after
        /// start-up.
        /// </summary>
        public static uint uiACSCustomReportInterval = 16;
        /* Time (ms) a sensor that the device watcher found has to open in */
        const int iSensorOpenTimeout = 5000;

        /// <summary>
        /// String in the same braced-GUID-then-number form as the entries of CustomKey.
        /// </summary>
        public static string CustomKey_Mp2Timestamp = "{9ae94b4a-5ee7-4b16-81bd-0d6d44fb3f45} 0";
        /// <summary>
        /// 140 strings in two runs: 40 sharing one GUID with numbers 160 to 199, then 100 sharing
        /// another GUID with numbers 0 to 99. Each entry is a braced GUID, a space, then a number.
        /// </summary>
        public static string[] CustomKey = new string[]{ 
"{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 160", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 161",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 162", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 163",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 164", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 165",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 166", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 167",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 168", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 169",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 170", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 171",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 172", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 173",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 174", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 175",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 176", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 177",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 178", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 179",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 180", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 181",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 182", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 183",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 184", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 185",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 186", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 187",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 188", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 189",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 190", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 191",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 192", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 193",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 194", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 195",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 196", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 197",
 "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 198", "{c458f8a7-4ae8-4777-9607-2e9bdd65110a} 199",

"{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 0", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 1",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 2", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 3",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 4", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 5",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 6", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 7",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 8", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 9",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 10", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 11",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 12", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 13",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 14", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 15",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 16", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 17",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 18", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 19",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 20", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 21",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 22", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 23",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 24", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 25",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 26", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 27",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 28", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 29",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 30", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 31",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 32", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 33",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 34", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 35",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 36", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 37",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 38", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 39",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 40", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 41",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 42", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 43",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 44", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 45",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 46", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 47",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 48", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 49",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 50", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 51",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 52", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 53",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 54", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 55",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 56", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 57",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 58", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 59",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 60", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 61",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 62", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 63",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 64", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 65",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 66", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 67",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 68", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 69",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 70", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 71",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 72", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 73",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 74", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 75",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 76", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 77",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 78", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 79",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 80", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 81",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 82", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 83",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 84", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 85",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 86", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 87",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 88", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 89",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 90", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 91",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 92", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 93",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 94", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 95",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 96", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 97",
 "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 98", "{9ddaf697-1a87-47cd-8f1b-08c974c4d601} 99"
};
        /* Log the debug messages to log file*/
        public static void LanletraLogDebugMessage(string msg, FileStream fp)
        {
            // The lock is taken even when fp is null, so a null stream still costs one lock
            // round-trip per message.
            Monitor.Enter(syncObj);
            // A null stream means logging is off; the message is dropped without error.
            if (fp != null)
            {
                // Encoding.Default picks the byte encoding, and its code page depends on the
                // runtime, so the same message may produce different bytes on different runtimes.
                var dataToWrite = System.Text.Encoding.Default.GetBytes(msg);
                // Writes the whole encoded buffer at the stream's current position; no newline is
                // added here, which is why callers end their messages with "\n".
                fp.Write(dataToWrite, 0, dataToWrite.Length);
            }
            // Released only after the write, so one message's bytes cannot be split by another
            // thread's write.
            Monitor.Exit(syncObj);
        }

        /* Start the device watcher and wait until its Added handler has opened the sensor, or until the enumeration
           completed without a device; a sensor not opened in time stops the watcher, so that it is not opened later */
        public static void LanletraWaitForSensor(DeviceWatcher watcher, Func<bool> isSensorOpened)
        {
            // Counts Added events. The lambdas capture this local and the flag below, so the
            // compiler lifts both into a shared closure object that Interlocked and Volatile can
            // address by ref from the watcher's threads.
            int iDevicesAdded = 0;
            bool bEnumerationCompleted = false;
            // Handlers are attached before Start so that a device found at once is still counted;
            // attaching after Start could miss it.
            watcher.Added += (sender, device) => Interlocked.Increment(ref iDevicesAdded);
            // Volatile write pairs with the Volatile.Read in the loop, so the polling thread sees
            // the flag once the watcher's thread sets it.
            watcher.EnumerationCompleted += (sender, obj) => Volatile.Write(ref bEnumerationCompleted, true);
            // From here the Added handler that the caller attached, the one that opens the sensor,
            // may run on another thread while this thread polls.
            watcher.Start();
            // Polls every 10 ms, adding 10 to iWaited per pass, until the sensor opens or iWaited
            // reaches 5000, that is at most 500 passes. iWaited counts only the sleeps, so real
            // elapsed time can be somewhat longer.
            for (int iWaited = 0; !isSensorOpened() && iWaited < iSensorOpenTimeout; iWaited += 10)
            {
                // Early exit: enumeration finished and no device was ever added, so no open can
                // follow. For example, EnumerationCompleted at 30 ms with zero Added ends the loop
                // on the next pass instead of waiting 5 s.
                if (Volatile.Read(ref bEnumerationCompleted) && Volatile.Read(ref iDevicesAdded) == 0)
                {
                    break;
                }
                // Fixed 10 ms sleep; this step size is also what the loop adds to iWaited.
                Thread.Sleep(10);
            }
            // Checked again because the loop may have ended by timeout, by empty enumeration, or
            // by the sensor opening on the last pass.
            if (!isSensorOpened())
            {
                // Stopping the watcher prevents a late Added event from opening the sensor after
                // the caller has already been told it was not found.
                watcher.Stop();
            }
        }

        /* Register the event callback, the log file and the additional information - Dynamic Architecture Support */
        public unsafe static uint LanletraLibInitialize(CBOnEvent cbOnEvent, FileStream fpLog, ASL_ADDITIONAL_INFO* psAdditionalInfo)
        {
            // Assigned first so that the Entry message below already goes to the new log stream.
            fptrLog = fpLog;
            LanletraLogDebugMessage("LanletraLibInitialize : Entry!\n", fptrLog);
            // Stored even if null; LanletraLibUninitialize is the only place here that clears it
            // again.
            cbFunOnEvent = cbOnEvent;
            // Only the pointer is kept, not a copy, so the caller's memory must stay valid until
            // LanletraLibUninitialize sets the field back to null.
            psAdditionalData = psAdditionalInfo;
            LanletraLogDebugMessage("LanletraLibInitialize : Exit!\n", fptrLog);
            // Always reports success; nothing above can fail short of an exception from the log
            // write.
            return (uint)ASL_STATUS.eSTATUS_SUCCESS;
        }

        /* Enable or Powers on the Corresponding sensor - Dynamic Architecture Support  */        
        public unsafe static uint LanletraLibEnableSensor(void* pInArg)
        {
            // The caller's buffer is read in place through this pointer, and the same pInArg is
            // handed unchanged to the sensor class.
            ASL_ARG_IN* sInArg = (ASL_ARG_IN*) pInArg;
            ASL_STATUS eStatus = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraLogDebugMessage("LanletraLibEnableSensor : Entry!\n", fptrLog);
            // Logs the requested type and sub-index before dispatch, so a failing request can be
            // traced from the log alone.
            LanletraLogDebugMessage("LanletraLibEnableSensor: SensorIdx = " + sInArg->uiSensorIdx + " SensorSubIdx = " +sInArg->uiSensorSubIdx + "\n", fptrLog);
            // The if/else chain picks exactly one sensor class by uiSensorIdx; an index matching
            // no branch ends in the failure branch at the bottom.
            if ((*sInArg).uiSensorIdx == (uint)LANLETRA_SENSOR_STATUS.LANLETRA_ACCEL_SENSOR)
            {
                LanletraLogDebugMessage("LanletraLibEnableSensor: Before Enabling, uiIsAccelEnabled:0x" + uiIsAccelEnabled.ToString("X") + "\n", fptrLog);
                // The sensor class decides success; its uint status is cast back to ASL_STATUS so
                // it can be compared and returned unchanged.
                eStatus = (ASL_STATUS)LanletraSensorAccel.LanletraEnableAccel(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // ORs in the bit for the sub-index only on success. Example: mask 0x1 with
                    // sub-index 2 gives 0x1 | 0x4 = 0x5, logged below as "0x5". Enabling an
                    // already set sub-index calls the sensor class again, but the mask stays the
                    // same.
                    uiIsAccelEnabled = uiIsAccelEnabled | (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
                LanletraLogDebugMessage("LanletraLibEnableSensor: After Enabling, uiIsAccelEnabled:0x" + uiIsAccelEnabled.ToString("X") + "\n", fptrLog);
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_GYRO_SENSOR == (*sInArg).uiSensorIdx)
            {
                LanletraLogDebugMessage("LanletraLibEnableSensor: Before Enabling, uiIsGyroEnabled:0x" + uiIsGyroEnabled.ToString("X") + "\n", fptrLog);
                // Same pattern as the accel branch: dispatch, then set the sub-index bit only if
                // the gyro class reports success.
                eStatus = (ASL_STATUS)LanletraSensorGyro.LanletraEnableGyro(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    uiIsGyroEnabled = uiIsGyroEnabled | (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
                LanletraLogDebugMessage("LanletraLibEnableSensor: After Enabling, uiIsGyroEnabled:0x" + uiIsGyroEnabled.ToString("X") + "\n", fptrLog);
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_MAG_SENSOR == (*sInArg).uiSensorIdx)
            {
                LanletraLogDebugMessage("LanletraLibEnableSensor: Before Enabling, uiIsMagEnabled:0x" + uiIsMagEnabled.ToString("X") + "\n", fptrLog);
                // Same pattern for the magnetometer; a failure leaves uiIsMagEnabled as it was,
                // and the before and after log values then match.
                eStatus = (ASL_STATUS)LanletraSensorMag.LanletraEnableMag(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    uiIsMagEnabled = uiIsMagEnabled | (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
                LanletraLogDebugMessage("LanletraLibEnableSensor: After Enabling, uiIsMagEnabled:0x" + uiIsMagEnabled.ToString("X") + "\n", fptrLog);
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_SRA_SENSOR == (*sInArg).uiSensorIdx)
            {
                LanletraLogDebugMessage("LanletraLibEnableSensor: Before Enabling, uiIsSRAEnabled:0x" + uiIsSRAEnabled.ToString("X") + "\n", fptrLog);
                // Same pattern for SRA: only a successful enable marks the sub-index in
                // uiIsSRAEnabled.
                eStatus = (ASL_STATUS)LanletraSensorSRA.LanletraEnableSRA(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    uiIsSRAEnabled = uiIsSRAEnabled | (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
                LanletraLogDebugMessage("LanletraLibEnableSensor: After Enabling, uiIsSRAEnabled:0x" + uiIsSRAEnabled.ToString("X") + "\n", fptrLog);
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_ACS_SENSOR == (*sInArg).uiSensorIdx)
            {
                LanletraLogDebugMessage("LanletraLibEnableSensor: Before Enabling, uiIsACSEnabled:0x" + uiIsACSEnabled.ToString("X") + "\n", fptrLog);
                // Same pattern for ACS; uiIsACSEnabled gains the sub-index bit only after
                // LanletraEnableACS succeeds.
                eStatus = (ASL_STATUS)LanletraSensorACS.LanletraEnableACS(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    uiIsACSEnabled = uiIsACSEnabled | (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
                LanletraLogDebugMessage("LanletraLibEnableSensor: After Enabling, uiIsACSEnabled:0x" + uiIsACSEnabled.ToString("X") + "\n", fptrLog);
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_PROXIMITY_SENSOR == (*sInArg).uiSensorIdx)
            {
                LanletraLogDebugMessage("LanletraLibEnableSensor: Before Enabling, uiIsProximityEnabled:0x" + uiIsProximityEnabled.ToString("X") + "\n", fptrLog);
                // Same pattern for proximity. The bit set here is what LanletraLibGetSensorData
                // later checks before reading data.
                eStatus = (ASL_STATUS)LanletraSensorProximity.LanletraEnablePRX(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    uiIsProximityEnabled = uiIsProximityEnabled | (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
                LanletraLogDebugMessage("LanletraLibEnableSensor: After Enabling, uiIsProximityEnabled:0x" + uiIsProximityEnabled.ToString("X") + "\n", fptrLog);
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_GYRO2_SENSOR == (*sInArg).uiSensorIdx)
            {
                LanletraLogDebugMessage("LanletraLibEnableSensor: Before Enabling, uiIsGyro2Enabled:0x" + uiIsGyro2Enabled.ToString("X") + "\n", fptrLog);
                // Same pattern for the second gyroscope, tracked in its own mask separate from
                // uiIsGyroEnabled.
                eStatus = (ASL_STATUS)LanletraSensorGyro2.LanletraEnableGyro2(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    uiIsGyro2Enabled = uiIsGyro2Enabled | (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
                LanletraLogDebugMessage("LanletraLibEnableSensor: After Enabling, uiIsGyro2Enabled:0x" + uiIsGyro2Enabled.ToString("X") + "\n", fptrLog);
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_VIRTUAL_CUSTOM == (*sInArg).uiSensorIdx)
            {
                LanletraLogDebugMessage("LanletraLibEnableSensor: Before Enabling, uiIsVirtualCustomEnabled:0x" + uiIsVirtualCustomEnabled.ToString("X") + "\n", fptrLog);
                // Same pattern for the virtual custom sensor, tracked in uiIsVirtualCustomEnabled.
                eStatus = (ASL_STATUS)LanletraSensorVirtualCustom.LanletraEnableVirtualCustom(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    uiIsVirtualCustomEnabled = uiIsVirtualCustomEnabled | (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
                LanletraLogDebugMessage("LanletraLibEnableSensor: After Enabling, uiIsVirtualCustomEnabled:0x" + uiIsVirtualCustomEnabled.ToString("X") + "\n", fptrLog);
            }
            else
            {
                // An index matching no branch calls no sensor class and changes no mask.
                LanletraLogDebugMessage("LanletraLibEnableSensor :SensorID Not Supported\n", fptrLog);
                eStatus = ASL_STATUS.eSTATUS_FAILURE;
            }
            LanletraLogDebugMessage("LanletraLibEnableSensor : Exit!\n", fptrLog);
            // Returns the sensor class's own status code, or the failure set above for an unknown
            // index.
            return (uint)eStatus;
        }

        /* Get the sensor data corresponding to a given sensor - Dynamic Architecture Support */
        public unsafe static uint LanletraLibGetSensorData(void* pInArg, void* pOutArg)
        {
            // Unlike enable and disable, this method works on a local copy of the input, so the
            // checks below read a snapshot taken at entry.
            ASL_ARG_IN sInArg = new ASL_ARG_IN();
            ASL_STATUS eStatus = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraLogDebugMessage("LanletraLibGetSensorData : Entry!\n", fptrLog);
            // Copies exactly sizeof(ASL_ARG_IN) bytes from the caller's buffer; pInArg must point
            // to at least that many readable bytes.
            Buffer.MemoryCopy(pInArg, &sInArg, sizeof(ASL_ARG_IN), sizeof(ASL_ARG_IN));
            LanletraLogDebugMessage("LanletraLibGetSensorData: SensorIdx = " + sInArg.uiSensorIdx + " SensorSubIdx = " + sInArg.uiSensorSubIdx + "\n", fptrLog);
            // Only the proximity index is dispatched by this method.
            if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_PROXIMITY_SENSOR == sInArg.uiSensorIdx)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsProximityEnabled & (uint)(1 << (int)sInArg.uiSensorSubIdx)))
                {
                    // Rejects a sub-index that was never enabled successfully. Example: mask 0x1
                    // with sub-index 1 gives 0x1 & 0x2 = 0, so the status becomes failure. The
                    // mask value is appended after the newline in the message.
                    LanletraLogDebugMessage("LanletraLibGetSensorData: Sensor is not enumerated. Return error. uiIsProximityEnabled: \n" +uiIsProximityEnabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
                /* Check if pOutArg is null */
                if (null == pOutArg)
                {
                    // This check runs even when the enabled check has already failed, so both
                    // problems can appear in the log for one call.
                    LanletraLogDebugMessage("LanletraLibGetSensorData: Output buffer is null\n", fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                }
                else
                {
                    LanletraLogDebugMessage("LanletraLibGetSensorData: Output buffer is NOT null\n", fptrLog);
                }
                /* Get the data */
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // Reached only when both checks passed; receives the original pInArg, not the
                    // local copy, together with the caller's output buffer.
                    eStatus = (ASL_STATUS)LanletraSensorProximity.LanletraGetDataPRX(pInArg, pOutArg);
                }
            }
            // Both the success and the failure paths of this method pass through here, so every
            // call logs Exit.
            LanletraLogDebugMessage("LanletraLibGetSensorData : Exit!\n", fptrLog);
            return (uint)eStatus;
        }

        /* Disable or Powers off the Corresponding sensor - Dynamic Architecture Support */
        public unsafe static uint LanletraLibDisableSensor(void* pInArg)
        {
            // Reads the caller's struct in place, as the enable method does.
            ASL_ARG_IN* sInArg = (ASL_ARG_IN*)pInArg;
            ASL_STATUS eStatus = ASL_STATUS.eSTATUS_SUCCESS;
            LanletraLogDebugMessage("LanletraLibDisableSensor : Entry!\n", fptrLog);
            LanletraLogDebugMessage("LanletraLibDisableSensor: SensorIdx = " + sInArg->uiSensorIdx + " SensorSubIdx = " + sInArg->uiSensorSubIdx + "\n", fptrLog);
            // Same dispatch order as the enable chain; each branch first checks that the sub-index
            // is currently marked enabled.
            if ((*sInArg).uiSensorIdx == (uint)LANLETRA_SENSOR_STATUS.LANLETRA_ACCEL_SENSOR)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsAccelEnabled & (uint)(1 << (int)sInArg->uiSensorSubIdx)))
                {
                    // Disabling a sub-index whose bit is clear is refused before the sensor class
                    // is called.
                    LanletraLogDebugMessage("LanletraLibDisableSensor: Sensor is not enumerated. Return error. uiIsAccelEnabled: \n" +uiIsAccelEnabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                    // This early return skips the Exit log message below, so a missing Exit line
                    // in the log marks this path.
                    return (uint)eStatus;
                }
                // Called only for a sub-index whose bit is set; the class's status decides whether
                // the bit is cleared.
                eStatus = (ASL_STATUS)LanletraSensorAccel.LanletraDisableAccel(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // XOR clears the bit here because the check above proved it was set. Example:
                    // mask 0x5 with sub-index 2 gives 0x5 ^ 0x4 = 0x1. On failure the bit stays
                    // set and the failure status is returned.
                    uiIsAccelEnabled = uiIsAccelEnabled ^ (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_GYRO_SENSOR == (*sInArg).uiSensorIdx)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsGyroEnabled & (uint)(1 << (int)sInArg->uiSensorSubIdx)))
                {
                    // Same refusal for the gyro; uiIsGyroEnabled is not changed.
                    LanletraLogDebugMessage("LanletraLibDisableSensor: Sensor is not enumerated. Return error. uiIsGyroEnabled: \n" + uiIsGyroEnabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                    return (uint)eStatus;
                }
                eStatus =(ASL_STATUS) LanletraSensorGyro.LanletraDisableGyro(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // XOR clears the gyro bit that the check above proved was set.
                    uiIsGyroEnabled = uiIsGyroEnabled ^ (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_MAG_SENSOR == (*sInArg).uiSensorIdx)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsMagEnabled & (uint)(1 << (int)sInArg->uiSensorSubIdx)))
                {
                    LanletraLogDebugMessage("LanletraLibDisableSensor: Sensor is not enumerated. Return error. uiIsMagEnabled: \n" + uiIsMagEnabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                    return (uint)eStatus;
                }
                eStatus = (ASL_STATUS)LanletraSensorMag.LanletraDisableMag(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // As above: the magnetometer bit is cleared only after LanletraDisableMag
                    // succeeds.
                    uiIsMagEnabled = uiIsMagEnabled ^ (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_SRA_SENSOR == (*sInArg).uiSensorIdx)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsSRAEnabled & (uint)(1 << (int)sInArg->uiSensorSubIdx)))
                {
                    LanletraLogDebugMessage("LanletraLibDisableSensor: Sensor is not enumerated. Return error. uiIsSRAEnabled: \n" + uiIsSRAEnabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                    return (uint)eStatus;
                }

                eStatus = (ASL_STATUS)LanletraSensorSRA.LanletraDisableSRA(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // Clears the SRA sub-index bit; a failed disable leaves it set, so
                    // LanletraLibUninitialize will try that sub-index again.
                    uiIsSRAEnabled = uiIsSRAEnabled ^ (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_ACS_SENSOR == (*sInArg).uiSensorIdx)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsACSEnabled & (uint)(1 << (int)sInArg->uiSensorSubIdx)))
                {
                    LanletraLogDebugMessage("LanletraLibDisableSensor: Sensor is not enumerated. Return error. uiIsACSEnabled: \n" + uiIsACSEnabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                    return (uint)eStatus;
                }

                eStatus = (ASL_STATUS)LanletraSensorACS.LanletraDisableACS(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // Clears the ACS bit after a successful disable.
                    uiIsACSEnabled = uiIsACSEnabled ^ (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_PROXIMITY_SENSOR == (*sInArg).uiSensorIdx)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsProximityEnabled & (uint)(1 << (int)sInArg->uiSensorSubIdx)))
                {
                    LanletraLogDebugMessage("LanletraLibDisableSensor: Sensor is not enumerated. Return error. uiIsProximityEnabled: \n" + uiIsProximityEnabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                    return (uint)eStatus;
                }

                eStatus = (ASL_STATUS)LanletraSensorProximity.LanletraDisablePRX(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // Once this bit is cleared, LanletraLibGetSensorData refuses this proximity
                    // sub-index until it is enabled again.
                    uiIsProximityEnabled = uiIsProximityEnabled ^ (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_GYRO2_SENSOR == (*sInArg).uiSensorIdx)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsGyro2Enabled & (uint)(1 << (int)sInArg->uiSensorSubIdx)))
                {
                    LanletraLogDebugMessage("LanletraLibDisableSensor: Sensor is not enumerated. Return error. uiIsGyro2Enabled: \n" + uiIsGyro2Enabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                    return (uint)eStatus;
                }
                eStatus = (ASL_STATUS)LanletraSensorGyro2.LanletraDisableGyro2(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // Clears the second gyroscope's bit after a successful disable.
                    uiIsGyro2Enabled = uiIsGyro2Enabled ^ (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
            }
            else if ((uint)LANLETRA_SENSOR_STATUS.LANLETRA_VIRTUAL_CUSTOM == (*sInArg).uiSensorIdx)
            {
                /* Check if the sensor is enumerated */
                if (0 == (uiIsVirtualCustomEnabled & (uint)(1 << (int)sInArg->uiSensorSubIdx)))
                {
                    LanletraLogDebugMessage("LanletraLibDisableSensor: Sensor is not enumerated. Return error. uiIsVirtualCustomEnabled: \n" + uiIsVirtualCustomEnabled, fptrLog); eStatus = ASL_STATUS.eSTATUS_FAILURE;
                    return (uint)eStatus;
                }
                eStatus = (ASL_STATUS)LanletraSensorVirtualCustom.LanletraDisableVirtualCustom(pInArg);
                if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                {
                    // Clears the virtual custom bit after a successful disable.
                    uiIsVirtualCustomEnabled = uiIsVirtualCustomEnabled ^ (uint)(1 << (int)sInArg->uiSensorSubIdx);
                }
            }
            else
            {
                // An unknown index touches no mask and returns failure; unlike the not-enumerated
                // paths, this one still reaches the Exit log below.
                LanletraLogDebugMessage("LanletraLibDisableSensor :SensorID Not Supported\n", fptrLog);
                eStatus = ASL_STATUS.eSTATUS_FAILURE;
            }
            // Reached by every successful or failed dispatch, but not by the not-enumerated early
            // returns above.
            LanletraLogDebugMessage("LanletraLibDisableSensor : Exit!\n", fptrLog);
            return (uint)eStatus;
        }

        /* Release or Close all the Handles - Dynamic Architecture Support */
        public unsafe static UInt32 LanletraLibUninitialize()
        {
            // Overwritten by each disable call below; the value finally returned is decided only
            // by the mask check at the end.
            ASL_STATUS eStatus = ASL_STATUS.eSTATUS_SUCCESS;
            // One struct is reused for every disable; each block sets uiSensorIdx, and each
            // instance sets uiSensorSubIdx, before passing its address.
            ASL_ARG_IN sInArg = new ASL_ARG_IN();
            LanletraLogDebugMessage("LanletraLibUninitialize : Entry!\n", fptrLog);
            /* Release Accelerometer */
            if (uiIsAccelEnabled != 0)
            {
                // Set once per sensor type, since every disable in this block shares it.
                sInArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_ACCEL_SENSOR;
                // Each test pairs SENSOR_INSTANCE_n with sub-index n-1, while the clear below uses
                // 1 << (n-1); the two must name the same bit for the block to clear what it
                // tested.
                if ((uiIsAccelEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_1) != 0)
                {
                    sInArg.uiSensorSubIdx = 0;
                    // The address of the local struct goes to the same entry point the public
                    // disable uses, without the public method's enabled check or logging.
                    eStatus = (ASL_STATUS)LanletraSensorAccel.LanletraDisableAccel(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        // Cleared only on success, so a failed disable keeps the mask non-zero and
                        // makes the final result a failure.
                        uiIsAccelEnabled = uiIsAccelEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                // The accel block covers sub-indices 0 to 2 only.
                if ((uiIsAccelEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_2) != 0)
                {
                    sInArg.uiSensorSubIdx = 1;
                    eStatus =(ASL_STATUS) LanletraSensorAccel.LanletraDisableAccel(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsAccelEnabled = uiIsAccelEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                if ((uiIsAccelEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_3) != 0)
                {
                    sInArg.uiSensorSubIdx = 2;
                    eStatus = (ASL_STATUS)LanletraSensorAccel.LanletraDisableAccel(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsAccelEnabled = uiIsAccelEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
            }
            /* Release Gyroscope */
            if (uiIsGyroEnabled != 0)
            {
                // The gyro block covers only sub-index 0, through SENSOR_INSTANCE_1.
                sInArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_GYRO_SENSOR;
                
                // If the disable fails, the gyro bit stays set and the method ends in failure.
                if ((uiIsGyroEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_1) != 0)
                {
                    sInArg.uiSensorSubIdx = 0;
                    eStatus = (ASL_STATUS)LanletraSensorGyro.LanletraDisableGyro(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsGyroEnabled = uiIsGyroEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
            }
            /* Release MAG */
            if (uiIsMagEnabled != 0)
            {
                // The magnetometer block covers sub-indices 0 to 3.
                sInArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_MAG_SENSOR;

                if ((uiIsMagEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_1) != 0)
                {
                    sInArg.uiSensorSubIdx = 0;
                    eStatus = (ASL_STATUS)LanletraSensorMag.LanletraDisableMag(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsMagEnabled = uiIsMagEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                if ((uiIsMagEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_2) != 0)
                {
                    sInArg.uiSensorSubIdx = 1;
                    eStatus = (ASL_STATUS)LanletraSensorMag.LanletraDisableMag(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsMagEnabled = uiIsMagEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                if ((uiIsMagEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_3) != 0)
                {
                    sInArg.uiSensorSubIdx = 2;
                    eStatus = (ASL_STATUS)LanletraSensorMag.LanletraDisableMag(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsMagEnabled = uiIsMagEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                // Fourth magnetometer instance, paired with sub-index 3.
                if ((uiIsMagEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_4) != 0)
                {
                    sInArg.uiSensorSubIdx = 3;
                    eStatus = (ASL_STATUS)LanletraSensorMag.LanletraDisableMag(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsMagEnabled = uiIsMagEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
            }
            /* Release SRA */
            if (uiIsSRAEnabled != 0)
            {
                // The SRA block covers only sub-index 0.
                sInArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_SRA_SENSOR;

                if ((uiIsSRAEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_1) != 0)
                {
                    sInArg.uiSensorSubIdx = 0;
                    eStatus = (ASL_STATUS)LanletraSensorSRA.LanletraDisableSRA(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsSRAEnabled = uiIsSRAEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
            }
            /* Release ACS */
            if (uiIsACSEnabled != 0)
            {
                // The ACS block covers sub-indices 0 and 1.
                sInArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_ACS_SENSOR;

                if ((uiIsACSEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_1) != 0)
                {
                    sInArg.uiSensorSubIdx = 0;
                    eStatus = (ASL_STATUS)LanletraSensorACS.LanletraDisableACS(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsACSEnabled = uiIsACSEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                if ((uiIsACSEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_2) != 0)
                {
                    sInArg.uiSensorSubIdx = 1;
                    eStatus = (ASL_STATUS)LanletraSensorACS.LanletraDisableACS(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsACSEnabled = uiIsACSEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
            }
            /* Release Proximity */
            if (uiIsProximityEnabled != 0)
            {
                // The proximity block covers the most instances, sub-indices 0 to 4.
                sInArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_PROXIMITY_SENSOR;

                if ((uiIsProximityEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_1) != 0)
                {
                    sInArg.uiSensorSubIdx = 0;
                    eStatus = (ASL_STATUS)LanletraSensorProximity.LanletraDisablePRX(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsProximityEnabled = uiIsProximityEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                if ((uiIsProximityEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_2) != 0)
                {
                    sInArg.uiSensorSubIdx = 1;
                    eStatus = (ASL_STATUS)LanletraSensorProximity.LanletraDisablePRX(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsProximityEnabled = uiIsProximityEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                if ((uiIsProximityEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_3) != 0)
                {
                    sInArg.uiSensorSubIdx = 2;
                    eStatus = (ASL_STATUS)LanletraSensorProximity.LanletraDisablePRX(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsProximityEnabled = uiIsProximityEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                if ((uiIsProximityEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_4) != 0)
                {
                    sInArg.uiSensorSubIdx = 3;
                    eStatus = (ASL_STATUS)LanletraSensorProximity.LanletraDisablePRX(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsProximityEnabled = uiIsProximityEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
                // Fifth proximity instance, paired with sub-index 4.
                if ((uiIsProximityEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_5) != 0)
                {
                    sInArg.uiSensorSubIdx = 4;
                    eStatus = (ASL_STATUS)LanletraSensorProximity.LanletraDisablePRX(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsProximityEnabled = uiIsProximityEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
            }
            /* Release Gyroscope-2 */
            if (uiIsGyro2Enabled != 0)
            {
                // The second gyroscope block covers only sub-index 0.
                sInArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_GYRO2_SENSOR;

                if ((uiIsGyro2Enabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_1) != 0)
                {
                    sInArg.uiSensorSubIdx = 0;
                    eStatus = (ASL_STATUS)LanletraSensorGyro2.LanletraDisableGyro2(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsGyro2Enabled = uiIsGyro2Enabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
            }

            /* Release Virtual Custom */
            if (uiIsVirtualCustomEnabled != 0)
            {
                // The virtual custom block tests only SENSOR_INSTANCE_2, paired with sub-index 1.
                sInArg.uiSensorIdx = (uint)LANLETRA_SENSOR_STATUS.LANLETRA_VIRTUAL_CUSTOM;

                // A virtual custom bit at any other sub-index is not visited here, so it keeps its
                // mask non-zero and the final check reports failure.
                if ((uiIsVirtualCustomEnabled & (uint)ASL_SENSORS.SENSOR_INSTANCE_2) != 0)
                {
                    sInArg.uiSensorSubIdx = 1;
                    eStatus = (ASL_STATUS)LanletraSensorVirtualCustom.LanletraDisableVirtualCustom(&sInArg);
                    if (eStatus == ASL_STATUS.eSTATUS_SUCCESS)
                    {
                        uiIsVirtualCustomEnabled = uiIsVirtualCustomEnabled ^ (uint)(1 << (int)sInArg.uiSensorSubIdx);
                    }
                }
            }

            // Success needs all eight masks at zero, which means every tracked instance was
            // disabled, whether here or earlier through LanletraLibDisableSensor.
            if ((uiIsAccelEnabled == 0) && (uiIsGyroEnabled == 0) && (uiIsMagEnabled == 0) && (uiIsGyro2Enabled == 0) && (uiIsSRAEnabled == 0) && (uiIsACSEnabled == 0) && (uiIsProximityEnabled ==0) && (uiIsVirtualCustomEnabled == 0))
            {
                // The callback is dropped only when nothing remains enabled; on failure it stays
                // registered.
                cbFunOnEvent = null;
                eStatus = ASL_STATUS.eSTATUS_SUCCESS;
            }
            else
            {
                // Some sensor is still marked enabled; a later call can retry, because the masks
                // keep exactly the bits that were not cleared.
                eStatus = ASL_STATUS.eSTATUS_FAILURE;
            }
            // The additional-info pointer is dropped whether or not every sensor was released.
            if (null != psAdditionalData)
            {
                psAdditionalData = null;
            }
            // fptrLog is not cleared here, so this message and any later calls still write to the
            // stream given at initialization.
            LanletraLogDebugMessage("LanletraLibUninitialize : Exit!\n", fptrLog);
            return (uint)eStatus;
        }
    }
}
