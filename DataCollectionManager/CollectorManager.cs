/*
 * Collects sensor data from the EC through a WMI interface: it works out which collector types the
 * hardware supports, starts and stops EC operations for the registered collectors, and pulls,
 * parses and stores sensor records. Supported types come from a saved file or, when that file is
 * absent, from an EC query, and the constructor registers a PCM collector when that type is
 * supported. StartCollecting stops and restarts EC operations under a cross-process named mutex,
 * then subscribes to a WMI event and starts timers. Each event, timer tick or low-battery check
 * leads to ReceiveSensorDataFromECAndInsertOrUpdateSensorDataEx, which reads an EC buffer, parses
 * its records and bulk-inserts them under a second named mutex. StopCollecting tears down the
 * timers and the event watcher, and stops EC operations only when this client is the last one
 * recorded as started. Every WMI event restarts the power-mode timer, so its fallback read fires
 * only after a full interval with no event.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using DateCollection.Common;
using PCMDataCollector;
using Microsoft.Win32;
using System.IO;
using System.Management;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using System.ServiceProcess;
using Timer = System.Timers.Timer;

namespace DataCollectionManager
{
    /// <summary>
    /// Holds the supported-type list, the WMI access object, the event watcher and three timers as
    /// shared state. System.Timers callbacks and WMI events run on other threads, and their data
    /// reads meet at the named update mutex.
    /// </summary>
    public class CollectorManager : ICollectorManager, IDisposable
    {
        /// <summary>
        /// Filled by GetSupportedCollectorTypesImpl, either replaced from the file or appended to
        /// from the EC bit mask. StartCollecting and StopCollecting require every CollectorType
        /// value to be in this list.
        /// </summary>
        private List<CollectorType> supportedCollectorTypes;
        private WmiInterface _wmi;

        /// <summary>
        /// Command and type codes passed to WmiInterface.ExecuteWmiMethod: EC reads and writes use
        /// the EC type code, while the sensor-data fetch uses the notify command with type 0.
        /// </summary>
        private const uint WmiCommandECRead = 1;
        private const uint WmiCommandECWrite = 2;
        private const uint WmiCommandTypeEC = 0x45;
        private const uint WmiCommandECNotify = 0x20019;
        private const uint WmiCommandTypeNotify = 0;
        /// <summary>
        /// EC offset that receives the try count. It is read back as a handshake status before the
        /// support bits at the next offset are read.
        /// </summary>
        private const int CommandGetSupportDevices = 0x0A;
        private const int CommandGetSupportDevicesLow = 0x0B;
        /// <summary>
        /// Byte count handed to the parser for every successful fetch, whatever the length of the
        /// returned buffer, so that buffer must hold at least this many bytes.
        /// </summary>
        private const int SensorDataReadSize = 4065;

        /// <summary>
        /// Return codes of StartCollecting. The value -1 is returned when PCM is supported but the
        /// driver query finds no match.
        /// </summary>
        private const int ResultFailure = 0;
        private const int ResultSuccess = 1;
        private const int ResultDriverNotSupported = -1;

        private const string TargetModelId = "103C_5336AN";

        /// <summary>
        /// Used in three ways: as the retry limit for EC writes, as the retry limit for sensor
        /// reads, and as the value written to the support-query offset that the EC must echo back.
        /// </summary>
        uint commandSendMaxTryCount = 7;

        /// <summary>
        /// A seconds figure copied from the PCM collector in the constructor.
        /// InitializeForWmiNoticeMightLost multiplies it by 305 and 1000 to get the PowerModeTimer
        /// interval in milliseconds. The product is computed in uint, so it stays exact only for
        /// values up to 14081.
        /// </summary>
        public uint _wmiNoticeMightLostSamplingRate = 60;

        /// <summary>
        /// Names of the two named mutexes and the two state files. When a client id is given, the
        /// constructor rebuilds both file names from it, so each client keeps its own
        /// supported-type list.
        /// </summary>
        private string m_UpdateMutexName = Strings.UpdateMutexName();
        private string m_HWInterfaceMutexName = Strings.HWInterfaceMutexName();
        private string m_SupportedCollectorTypesFile = Strings.SupportedCollectorTypesFileName();
        private string m_cachedSupportedCollectorTypesFile = Strings.CachedSupportedCollectorTypesFileName();
        private string clientId = Strings.DefaultClientId();

        /// <summary>
        /// Timer periods in seconds: battery polling every 900 s (15 min), and a single EC check 90
        /// s after StartCollecting.
        /// </summary>
        private const int BatteryPolling = 900;
        private const int ECStartCheck = 90;

        /// <summary>
        /// IsAdmin is set once from the current Windows identity. Together with DriverInstallFailed
        /// it gates the constructor, StartCollecting and StopCollecting. DriverInstallFailed alone
        /// decides whether the sensor fetch runs and whether the parser skips a leading status
        /// byte.
        /// </summary>
        private bool IsAdmin;
        private bool DriverInstallFailed;

        /// <summary>
        /// Watcher for the EC notification event and the scope it connects through.
        /// RegisterWMIEvent creates both and UnRegisterWMIEvent clears them.
        /// </summary>
        private ManagementEventWatcher ECPM1Watcher;
        private ManagementScope EcScope;

        /// <summary>
        /// Each timer field is null when not in use. BatteryPollingTimer exists only while on
        /// battery power, PowerModeTimer only while collecting, and ECStartCheckTimer from a start
        /// until the next stop.
        /// </summary>
        private Timer BatteryPollingTimer;
        private Timer PowerModeTimer;
        private Timer ECStartCheckTimer;

        /// <summary>
        /// The order of steps matters here. The file names must be client-specific before
        /// GetSupportedCollectorTypesImpl reads them. The PCM collector's sampling rate must be
        /// copied before StartCollecting builds PowerModeTimer from it. A null or empty clientID
        /// keeps the default file names.
        /// </summary>
        public CollectorManager(string clientID)
        {
            clientId = clientID;
            Logger.Instance.SetClientID(clientID);
            if(!string.IsNullOrEmpty(clientId))
            {
                m_SupportedCollectorTypesFile = Strings.ClientFilePrefix() + clientId + Strings.SupportedCollectorTypesFileSuffix();
                m_cachedSupportedCollectorTypesFile = Strings.ClientFilePrefix() + clientId + Strings.CachedSupportedCollectorTypesFileSuffix();
            }
            var assembly = Assembly.GetExecutingAssembly();
            Logger.Instance.WriteLog(ErrorLevel.Info, Strings.VersionLogPrefix() + assembly.GetName().Version.ToString());
            supportedCollectorTypes = new List<CollectorType>();
            _wmi = new WmiInterface();
            // Administrator membership is checked on the current token, and the identity is
            // disposed as soon as the flag is read.
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                var principal = new WindowsPrincipal(identity);
                IsAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            // 管理者として実行されていない場合は処理を中止する
            if (!IsAdmin && DriverInstallFailed)
            {
                return;
            }

            // May touch the file system, WMI and the EC; GetSupportedCollectorTypesImpl decides
            // which source wins.
            GetSupportedCollectorTypesImpl();
            // PCM1に対応している場合はPcmDataCollectorを生成
            if (supportedCollectorTypes.Contains(CollectorType.PCM))
            {
                // The collector gets a repository bound to this client and a delegate to
                // WriteECPM1Configs, so its configuration writes go through this class's WMI
                // object and retry loop.
                var pcmDataCollector = new PcmDataCollector(new PcmSampleDataRepository(clientID));
                pcmDataCollector.ExecuteECPM1WriteWMI = WriteECPM1Configs;
                _wmiNoticeMightLostSamplingRate = pcmDataCollector.ecSamplingRate;
                DataCollectorFactory.RegisterCollector(CollectorType.PCM, pcmDataCollector);
            }
            // These lines are logged only when the constructor did not return early.
            Logger.Instance.WriteLog(ErrorLevel.Info, DriverInstallFailed ? Strings.DriverInstallFailedLog() : Strings.DriverInstallSucceededLog());
            Logger.Instance.WriteLog(ErrorLevel.Info, IsAdmin ? Strings.RunAsAdminLog() : Strings.NotRunAsAdminLog());
        }

        /// <summary>
        /// Delegates to StopCollecting, so the same early exits and return values apply.
        /// </summary>
        public void Dispose()
        {
            StopCollecting();
        }
        /// <summary>
        /// 対応しているDataCollectorをファイルに保存
        /// </summary>
        public void SaveSupportedCollectorTypesToFile(string filePath)
        {
            // Writes one enum name per line and overwrites the file. An empty list produces an
            // empty file, which later loads back as an empty list and prevents a fresh EC query.
            File.WriteAllLines(filePath, this.supportedCollectorTypes.Select(type => type.ToString()));
        }

        /// <summary>
        /// 対応しているDataCollectorをファイルから読込
        /// </summary>
        public void LoadSupportedCollectorTypesFromFile(string filePath)
        {
            // Builds a new list and replaces the field only at the end; blank or unknown lines are
            // skipped. Enum.TryParse also accepts numeric text, so IsDefined drops any number that
            // matches no member. Duplicate lines are kept.
            var types = new List<CollectorType>();
            foreach (var line in File.ReadAllLines(filePath))
            {
                CollectorType type;
                if (Enum.TryParse(line.Trim(), out type) && Enum.IsDefined(typeof(CollectorType), type))
                {
                    types.Add(type);
                }
            }
            this.supportedCollectorTypes = types;
        }

        /// <summary>
        /// 対応しているDataCollectorをECから取得
        /// </summary>
        private void SendCommandGetSupportedCollectorTypesImpl()
        {
            // The write buffer is 130 bytes: byte 0 is the EC offset, byte 1 the byte count and
            // byte 2 the value. Here the try count 7 goes to offset 0x0A. The write result is not
            // checked; the read that follows decides the outcome.
            var WriteBuf = new byte[130];
            WriteBuf[0] = Convert.ToByte(CommandGetSupportDevices);
            WriteBuf[1] = 0x01;
            WriteBuf[2] = Convert.ToByte(commandSendMaxTryCount);
            byte[] recvBuf;
            _wmi.ExecuteWmiMethod(WmiCommandECWrite, WmiCommandTypeEC, 130u, SizeOut.SIZE_0, WriteBuf, out recvBuf);

            // Reading back offset 0x0A returns a 128-byte buffer whose first byte is the status.
            // An echo of 7 means the request was taken and 0xFF is logged as an error. Any other
            // value saves nothing, so the file stays absent and the next lookup queries again.
            var WriteReadBuf = new byte[2];
            WriteReadBuf[0] = Convert.ToByte(CommandGetSupportDevices);
            WriteReadBuf[1] = 0x01;
            byte[] readBuf;
            if (_wmi.ExecuteWmiMethod(WmiCommandECRead, WmiCommandTypeEC, 2u, SizeOut.SIZE_128, WriteReadBuf, out readBuf))
            {
                int stat = Convert.ToInt32(readBuf[0]);
                if (stat == commandSendMaxTryCount)
                {
                    // Offset 0x0B holds one byte of support flags.
                    WriteReadBuf[0] = Convert.ToByte(CommandGetSupportDevicesLow);
                    WriteReadBuf[1] = 0x01;
                    byte[] supportedDevicesBuf;
                    if (_wmi.ExecuteWmiMethod(WmiCommandECRead, WmiCommandTypeEC, 2u, SizeOut.SIZE_128, WriteReadBuf, out supportedDevicesBuf))
                    {
                        // BitArray maps index 0 to the least significant bit, and each
                        // CollectorType value is used as a bit index, so the values must lie in
                        // 0..7. For example, a byte of 0x05 sets indexes 0 and 2 and adds the
                        // types with those values.
                        BitArray bits = new BitArray(new byte[] { supportedDevicesBuf[0] });
                        bool[] bitArray = new bool[8];
                        bits.CopyTo(bitArray, 0);

                        foreach (CollectorType type in Enum.GetValues(typeof(CollectorType)))
                        {
                            if (bitArray[(int)type])
                            {
                                supportedCollectorTypes.Add(type);
                                Logger.Instance.WriteLog(ErrorLevel.Info, Strings.SupportedCollectorLogPrefix() + Enum.GetName(typeof(CollectorType), type) + Strings.LogSuffix());
                            }
                        }
                        // Because the list is saved, later constructions read the file instead of
                        // querying the EC.
                        SaveSupportedCollectorTypesToFile(m_SupportedCollectorTypesFile);
                    }
                }
                else if (stat == 0xFF)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Strings.OtherDeviceActiveLog());
                    // Saves the current list, so later lookups load that file instead of querying
                    // again.
                    SaveSupportedCollectorTypesToFile(m_SupportedCollectorTypesFile);
                }
            }
        }

        /// <summary>
        /// 対応しているDataCollectorを取得
        /// 取得した結果はファイルから復元
        /// </summary>
        private void GetSupportedCollectorTypesImpl()
        {
            // The driver query runs once and its result is reused. Short-circuit evaluation runs
            // the model check only when that result is false.
            bool isDriverSupported = IsDriverSupported();
            // The cached file is only an empty marker. The first time the driver is seen, the
            // marker is created and the saved list deleted, which forces one fresh EC query even
            // if an older list existed. File.Delete does nothing when the file is absent.
            if (isDriverSupported && !File.Exists(m_cachedSupportedCollectorTypesFile))
            {
                File.Create(m_cachedSupportedCollectorTypesFile).Dispose();
                File.Delete(m_SupportedCollectorTypesFile);
            }
            // A saved list always wins over querying, even when it is empty.
            if (File.Exists(m_SupportedCollectorTypesFile))
            {
                Logger.Instance.WriteLog(ErrorLevel.Info, Strings.LoadSupportedCollectorTypesLog());
                LoadSupportedCollectorTypesFromFile(m_SupportedCollectorTypesFile);
            }
            else if (isDriverSupported || IsADX225())// ADX225かどうか確認している
            {
                // K230等の対応デバイスを取得
                SendCommandGetSupportedCollectorTypesImpl();
            }
            else
            {
                // With neither driver nor model detected, an empty list is saved, so later lookups
                // skip detection until that file is removed.
                SaveSupportedCollectorTypesToFile(m_SupportedCollectorTypesFile);
            }
            if (supportedCollectorTypes.Count == 0)
            {
                Logger.Instance.WriteLog(ErrorLevel.Info, Strings.NoSupportedCollectorTypesLog());
            }
        }

        /// <summary>
        /// PowerStatus を確認して、タイマを Set か Unset する
        /// </summary>
        private void PowerStatusCheckAndTimerSetOrUnset()
        {
            // Online removes the battery timer. Offline runs an immediate battery check and
            // creates the timer, which starts only when ResetBatteryPollingTimer is called
            // afterwards. Unknown leaves everything unchanged.
            var powerStatus = SystemInformation.PowerStatus;
            if (powerStatus.PowerLineStatus == PowerLineStatus.Online)
            {
                Logger.Instance.WriteLog(ErrorLevel.Info, Strings.PowerOnlineLog());
                UnsetBatteryPollingTimer();
            }
            else if (powerStatus.PowerLineStatus == PowerLineStatus.Offline)
            {
                Logger.Instance.WriteLog(ErrorLevel.Info, Strings.PowerOfflineLog());
                CheckBatteryStatus();
                SetBatteryPollingTimer();
            }
        }

        /// <summary>
        /// Raised through SystemEvents. Resume and Suspend are only logged. A status change
        /// re-evaluates the power line and restarts the battery interval from zero.
        /// </summary>
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.PowerResumeLog());
                    break;
                case PowerModes.StatusChange:
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.PowerStatusChangeLog());
                    PowerStatusCheckAndTimerSetOrUnset();
                    ResetBatteryPollingTimer();
                    break;
                case PowerModes.Suspend:
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.PowerSuspendLog());
                    break;
            }
        }

        /// <summary>
        /// Returns true as soon as any returned object's property array has an entry containing the
        /// driver identifier. Objects missing the property are logged and skipped. Any exception,
        /// including a failed cast when the value is not a string array, is logged and gives false.
        /// </summary>
        private bool IsDriverSupported()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(Strings.DriverQuery());
                using var results = searcher.Get();
                foreach (ManagementObject queryObj in results)
                {
                    if (queryObj.Properties[Strings.DriverPropertyName()] != null
                        && queryObj.Properties[Strings.DriverPropertyName()].Value != null)
                    {
                        foreach (string name in (string[])queryObj.Properties[Strings.DriverPropertyName()].Value)
                        {
                            if (name.Contains(Strings.DriverIdentifier()))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Error, Strings.DriverPropertyMissingLog());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.DriverQueryErrorLog() + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns true on the first object whose property text contains the model identifier; null
        /// values are logged and skipped. Only ManagementException is caught here, so other
        /// exceptions reach the caller. Every false result logs that the model was not detected.
        /// </summary>
        private bool IsADX225()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(Strings.ModelQuery());
                using var results = searcher.Get();
                foreach (ManagementBaseObject queryObj in results)
                {
                    var value = queryObj[Strings.ModelPropertyName()];
                    if (value != null)
                    {
                        if (!value.ToString().Contains(Strings.ModelIdentifier()))
                        {
                            continue;
                        }
                        Logger.Instance.WriteLog(ErrorLevel.Info, Strings.ModelDetectedLog());
                        return true;
                    }
                    else
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ModelPropertyMissingLog());
                    }
                }
            }
            catch (ManagementException e)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ModelQueryErrorLog() + e.Message);
            }

            Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ModelNotDetectedLog());
            return false;
        }

        /// <summary>
        /// Reruns detection when the list is empty, so an empty saved file makes each call load
        /// that file again. The returned list is the field itself, not a copy.
        /// </summary>
        public List<CollectorType> GetSupportedCollectorTypes()
        {
            if(this.supportedCollectorTypes.Count==0)
            {
                GetSupportedCollectorTypesImpl();
            }
            return this.supportedCollectorTypes;
        }

        /// <summary>
        /// 外部ライブラリを検証する
        /// </summary>
        private bool ValidateExternalLibraries()
        {
            // Each library must pass SecurityUtil.VerifyExternalLib, and the first failure returns
            // false. Paths are built by plain concatenation with the assembly directory, so any
            // separator between directory and name has to come from the library string.
            int validCnt = 0;
            var startupDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var dlls = new string[] { Strings.ExternalLibrary1(), Strings.ExternalLibrary2(), Strings.ExternalLibrary3() };
            foreach(var dll in dlls)
            {
                var dllFile = new FileInfo(startupDir + dll);
                if (SecurityUtil.VerifyExternalLib(dllFile) == false)
                {
                    return false;
                }
                validCnt++;
            }

            return dlls.Length == validCnt;
        }
        /// <summary>
        /// ECの動作を一度停止してから開始する
        /// </summary>
        private bool CheckEnviroment()
        {
            // Stopping first puts every collector in a known state before the restart. The first
            // failed start returns false and leaves later collectors unstarted; StartCollecting
            // then stops all of them again.
            if (!StopECOperations())
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ECStopOperationFailedLog());
                return false;
            }
            foreach (KeyValuePair<CollectorType, IDataCollector> collector in DataCollectorFactory.GetCollectors())
            {
                if (!collector.Value.ExecuteECStartOperation())
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 登録済みの全CollectorのEC動作を停止する
        /// </summary>
        private bool StopECOperations()
        {
            // Stops collectors in factory order and returns false at the first failure, leaving
            // the later ones running. With no registered collectors it returns true.
            foreach (KeyValuePair<CollectorType, IDataCollector> collector in DataCollectorFactory.GetCollectors())
            {
                Logger.Instance.WriteLog(ErrorLevel.Info, Strings.ECStopOperationLogPrefix() + Enum.GetName(typeof(CollectorType), collector.Key) + Strings.LogSuffix());
                if (!collector.Value.ExecuteECStopOperation())
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// ECPM1の設定をWMI経由でECに書き込み、読み戻して確認する
        /// </summary>
        private bool WriteECPM1Configs(List<ECPM1Config> configs)
        {
            // Each attempt writes every config in order and reads each one back. A write failure
            // or mismatch aborts the attempt, and the next attempt restarts from the first config,
            // up to 7 attempts. An empty config list succeeds on the first attempt.
            bool result = false;
            for (uint attempt = 0; attempt < this.commandSendMaxTryCount; ++attempt)
            {
                bool sendCommandResult = true;
                foreach (ECPM1Config config in configs)
                {
                    // Example: offset 0x10 with value 0x03 sends 10-01-03, then reads offset 0x10
                    // and expects 0x03 as the first returned byte. Convert.ToByte throws for a
                    // number outside 0..255, and nothing here catches that exception.
                    var WriteBuf = new byte[130];
                    WriteBuf[0] = Convert.ToByte(config.offset);
                    WriteBuf[1] = 0x01;
                    WriteBuf[2] = Convert.ToByte(config.value);
                    byte[] writeResult;
                    if (!_wmi.ExecuteWmiMethod(WmiCommandECWrite, WmiCommandTypeEC, 130u, SizeOut.SIZE_0, WriteBuf, out writeResult))
                    {
                        sendCommandResult = false;
                        Logger.Instance.WriteLog(ErrorLevel.Debug, Strings.EcWriteFailedLog());
                        break;
                    }

                    var WriteReadBuf = new byte[2];
                    WriteReadBuf[0] = Convert.ToByte(config.offset);
                    WriteReadBuf[1] = 0x01;

                    byte[] recvBuf;
                    // The attempt fails when the call fails or the echoed byte differs. The log
                    // line handles a null receive buffer.
                    if (!_wmi.ExecuteWmiMethod(WmiCommandECRead, WmiCommandTypeEC, 2u, SizeOut.SIZE_128, WriteReadBuf, out recvBuf) || recvBuf[0] != WriteBuf[2])
                    {
                        sendCommandResult = false;
                        Logger.Instance.WriteLog(ErrorLevel.Debug, Strings.EcVerifyMismatchLogPrefix() + BitConverter.ToString(WriteBuf, 0, 3) + Strings.EcVerifyMismatchLogSeparator() + (recvBuf == null ? string.Empty : BitConverter.ToString(recvBuf, 0, 1)));
                        break;
                    }
                    if (sendCommandResult)
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Debug, Strings.EcWriteSucceededLogPrefix() + BitConverter.ToString(WriteBuf, 0, 3));
                    }
                }

                if (sendCommandResult)
                {
                    result = true;
                    break;
                }
                else
                {
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.EcWriteRetryLog());
                }
            }

            if (result)
            {
                Logger.Instance.WriteLog(ErrorLevel.Info, Strings.EcConfigWriteSucceededLog());
            }
            else
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.EcConfigWriteFailedLog());
            }
            return result;
        }

        /// <summary>
        /// K230等センサ情報取得開始
        /// </summary>
        public int StartCollecting()
        {
            // Checks run in this order: permission, supported types and driver, already-started
            // state, library verification, then the hardware mutex. Only the last stage touches
            // the EC.
            if (!IsAdmin && DriverInstallFailed)
            {
                Trace.WriteLine(Strings.PermissionDeniedLog());
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.PermissionDeniedLog());
                return ResultFailure;
            }

            // 対応デバイスチェック
            foreach(CollectorType type in Enum.GetValues(typeof(CollectorType)))
            {
                string typename=Enum.GetName(typeof(CollectorType), type);
                // K230A等のデバイスがなくて、Startした場合
                if (!supportedCollectorTypes.Contains(type))
                {
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.StartNotSupportedLogPrefix() + typename + Strings.NotSupportedLogInfix() + typename + Strings.LogSuffix());
                    return ResultFailure;
                }
                // 対応はしていたが、ドライバチェックでこけていた場合
                if (supportedCollectorTypes.Contains(CollectorType.PCM) && !IsDriverSupported())
                {
                    // The -1 result separates a missing driver from the generic failure 0.
                    return ResultDriverNotSupported;
                }
                // 既に起動した場合
                if (DataCollectorFactory.GetCollector(type).isStarted == true)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.AlreadyStartedLogPrefix() + typename + Strings.AlreadyStartedLogSuffix());
                    return ResultSuccess;
                }
            }

            try
            {
                if (ValidateExternalLibraries() != true)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ExternalLibraryVerifyFailedLog());

                    return ResultFailure;
                }

                // The named mutex is shared with any process using the same name. WaitOne without
                // a timeout blocks until the mutex is free, and an abandoned mutex raises an
                // exception that the catch below turns into failure.
                using (var hwInterfaceMutex = new System.Threading.Mutex(false, m_HWInterfaceMutexName))
                {
                    if (!hwInterfaceMutex.WaitOne())
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Error, Strings.MutexWaitFailedLog());
                        return ResultFailure;
                    }
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.StartingCollectingLog());
                    bool enviromentCheckRes = CheckEnviroment();
                    // 通知の開始
                    if (enviromentCheckRes)
                    {
                        // The event watcher and the fallback timers are set up only when the
                        // restart succeeded. On failure, every collector is stopped again.
                        RegisterWMIEvent();
                        InitializeForWmiNoticeMightLost();
                        Logger.Instance.WriteLog(ErrorLevel.Info, Strings.StartCollectingSucceededLog());
                    }
                    else
                    {
                        StopECOperations();
                        Logger.Instance.WriteLog(ErrorLevel.Error, Strings.StartCollectingFailedLog());
                    }
                    hwInterfaceMutex.ReleaseMutex();
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.StartCollectingFinishedLog());
                    // Created whatever the environment result, but only if no such timer exists
                    // yet. It performs one sensor read 90 s later.
                    SetECStartCheckTimer();
                    return enviromentCheckRes ? ResultSuccess : ResultFailure;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.StartCollectingErrorLogPrefix() + e.Message + Strings.StackTraceLogSeparator() + e.StackTrace);
                return ResultFailure;
            }
        }

        /// <summary>
        /// K230等センサ情報取得終了
        /// </summary>
        public bool StopCollecting()
        {
            // Returns false on the permission check and on the first unsupported CollectorType,
            // without any teardown. A collector that was never started is only logged.
            if (!IsAdmin && DriverInstallFailed)
            {
                Trace.WriteLine(Strings.PermissionDeniedLog());
                return false;
            }
             // 対応デバイスチェック
            foreach(CollectorType type in Enum.GetValues(typeof(CollectorType)))
            {
                string typename=Enum.GetName(typeof(CollectorType), type);
                if (!supportedCollectorTypes.Contains(type))
                {
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.StopNotSupportedLogPrefix() + typename + Strings.NotSupportedLogInfix() + typename + Strings.LogSuffix());
                    return false;
                }
                // 未起動で停止した場合
                if (DataCollectorFactory.GetCollector(type).isStarted == false)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.NotStartedLogPrefix() + typename + Strings.NotStartedLogSuffix());
                }
            }

            try
            {
                // This instance's timers, power event and WMI watcher are torn down before the
                // client check, so teardown happens even when the EC keeps running for other
                // clients. If other clients are still recorded as started, this client's status
                // entry is removed and true is returned without stopping the EC. Only the last
                // client stops EC operations, under the hardware mutex.
                UnsetECStartCheckTimer();
                FinalizeForWmiNoticeMightLost();
                UnRegisterWMIEvent();

                // クライアントのステータスをチェック
                if (FileUtil.IsTheLastOneStatus(clientId, CollectorType.PCM) == false)
                {
                    // 起動状態からクライアントを削除して返却
                    FileUtil.RemoveStartStatus(clientId, CollectorType.PCM);
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.ClientStoppedLogPrefix() + clientId + Strings.ClientStoppedLogSuffix());
                    return true;
                }
                else
                {
                    // This is the same cross-process mutex as in StartCollecting, so a stop and a
                    // start in different processes cannot interleave their EC operations.
                    using (var hwInterfaceMutex = new System.Threading.Mutex(false, m_HWInterfaceMutexName))
                    {
                        if (!hwInterfaceMutex.WaitOne())
                        {
                            Logger.Instance.WriteLog(ErrorLevel.Error, Strings.MutexWaitFailedLog());
                            return false;
                        }
                        var res = StopECOperations();
                        if (res)
                        {
                            Logger.Instance.WriteLog(ErrorLevel.Info, Strings.StopCollectingSucceededLog());
                        }
                        else
                        {
                            Logger.Instance.WriteLog(ErrorLevel.Error, Strings.StopCollectingFailedLog());
                        }
                        hwInterfaceMutex.ReleaseMutex();
                        return res;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.StopCollectingErrorLogPrefix() + e.Message + Strings.StackTraceLogSeparator() + e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 加速度・ジャイロセンサー情報のコールバックを登録
        /// </summary>
        public void RegisterCallback(CollectorType collectorType, DataCallbackDelegate callback)
        {
            // Only PCM is handled: the same callback is registered for both PCM data types, and
            // other collector types are ignored.
            if (collectorType == CollectorType.PCM)
            {
                DataCollectorFactory.RegisterDelegate(DataType.PCM_SENSOR, callback);
                DataCollectorFactory.RegisterDelegate(DataType.PCM_CHARGER, callback);
            }
        }

        /// <summary>
        /// 電源未接続でバッテリ残量が少ない場合はセンサ情報を取得・保存する
        /// </summary>
        private void CheckBatteryStatus()
        {
            // Plug
            var powerStatus = SystemInformation.PowerStatus;
            // BatteryLifePercent is a fraction from 0 to 1, so 0.07 means below 7 percent. For
            // example, 0.05 on battery triggers a sensor read even without the Critical flag. When
            // not on battery, nothing happens.
            if (powerStatus.PowerLineStatus == PowerLineStatus.Offline)
            {
                // バッテリ状態確認
                if ((powerStatus.BatteryChargeStatus & BatteryChargeStatus.Critical) == BatteryChargeStatus.Critical ||
                                    powerStatus.BatteryLifePercent < 0.07)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Info, Strings.BatteryLowLogPrefix() + powerStatus.BatteryChargeStatus.ToString() + Strings.BatteryLowLogInfix() + (powerStatus.BatteryLifePercent * 100).ToString() + Strings.BatteryLowLogSuffix());
                    ReceiveSensorDataFromECAndInsertOrUpdateSensorDataEx(false);
                }
            }
        }

        /// <summary>
        /// Fires every 15 minutes while the timer exists, that is, while on battery and collecting.
        /// </summary>
        private void OnBatteryPollingTimerTick(object sender, ElapsedEventArgs e)
        {
            CheckBatteryStatus();
        }

        /// <summary>
        /// AutoReset is true, but the handler stops the timer after its first tick, so it acts once
        /// per start. The stopped object remains until UnsetECStartCheckTimer, and until then
        /// SetECStartCheckTimer creates no new one.
        /// </summary>
        private void OnECStartCheckTimerTick(object sender, ElapsedEventArgs e)
        {
            Logger.Instance.WriteLog(ErrorLevel.Info, Strings.ECStartCheckLog());
            if (ReceiveSensorDataFromECAndInsertOrUpdateSensorDataEx(false) == false)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ECStartCheckFailedLog());
            }
            ((Timer)sender).Stop();
        }

        /// <summary>
        /// Fallback read. Each WMI event restarts this timer, so it fires only after a full
        /// interval with no event.
        /// </summary>
        private void OnPowerModeChangedCheckTimerTick(object sender, ElapsedEventArgs e)
        {
            Logger.Instance.WriteLog(ErrorLevel.Error, Strings.PowerModeTimerLog());
            ReceiveSensorDataFromECAndInsertOrUpdateSensorDataEx(false);
        }

        /// <summary>
        /// BatteryPollingTimerのリセット
        /// </summary>
        private void ResetBatteryPollingTimer()
        {
            // Stop followed by Start restarts the interval from zero. It also starts a timer that
            // was created but never started. A null timer is ignored.
            if (BatteryPollingTimer != null)
            {
                BatteryPollingTimer.Stop();
                BatteryPollingTimer.Start();
            }
        }

        /// <summary>
        /// PowerModeTimerのリセット
        /// </summary>
        private void ResetPowerModeTimer()
        {
            // Same restart pattern, applied to the fallback read timer.
            if (PowerModeTimer != null)
            {
                PowerModeTimer.Stop();
                PowerModeTimer.Start();
            }
        }

        /// <summary>
        /// バッテリポーリングタイマとPowerModeTimerの再起動をまとめる
        /// </summary>
        private void ResetTimers()
        {
            // Called when collection starts and on each WMI event, so both intervals count from
            // the latest event.
            ResetBatteryPollingTimer();
            ResetPowerModeTimer();
        }

        /// <summary>
        /// Creates the timer stopped; callers start it through ResetBatteryPollingTimer. An
        /// existing timer is kept as it is.
        /// </summary>
        private void SetBatteryPollingTimer()
        {
            if (BatteryPollingTimer == null)
            {
                // 900 s × 1000 gives 900,000 ms.
                BatteryPollingTimer = new Timer(BatteryPolling * 1000);
                BatteryPollingTimer.Elapsed += OnBatteryPollingTimerTick;
                BatteryPollingTimer.AutoReset = true;
            }
        }

        /// <summary>
        /// Stops, unhooks and disposes the timer, then nulls the field so the next Set creates a
        /// fresh one. Calling it again with a null field does nothing.
        /// </summary>
        private void UnsetBatteryPollingTimer()
        {
            if (BatteryPollingTimer != null)
            {
                BatteryPollingTimer.Stop();
                BatteryPollingTimer.Elapsed -= OnBatteryPollingTimerTick;
                BatteryPollingTimer.Dispose();
                BatteryPollingTimer = null;
            }
        }

        private void SetECStartCheckTimer()
        {
            if (ECStartCheckTimer == null)
            {
                // 90 s × 1000 gives 90,000 ms. Unlike the other two timers, this one starts as
                // soon as it is created.
                ECStartCheckTimer = new Timer(ECStartCheck * 1000);
                ECStartCheckTimer.Elapsed += OnECStartCheckTimerTick;
                ECStartCheckTimer.AutoReset = true;
                ECStartCheckTimer.Start();
            }
        }

        private void UnsetECStartCheckTimer()
        {
            if (ECStartCheckTimer != null)
            {
                ECStartCheckTimer.Stop();
                ECStartCheckTimer.Elapsed -= OnECStartCheckTimerTick;
                ECStartCheckTimer.Dispose();
                ECStartCheckTimer = null;
            }
        }

        /// <summary>
        /// PowerModeChangedイベントとタイマを登録する
        /// </summary>
        private void InitializeForWmiNoticeMightLost()
        {
            // Subscribes to power events and checks the power line, then creates PowerModeTimer if
            // needed. The final ResetTimers starts both timers, because creation leaves them
            // stopped.
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            PowerStatusCheckAndTimerSetOrUnset();

            if (PowerModeTimer == null)
            {
                // Example: a rate of 60 gives 60 × 305 × 1000 = 18,300,000 ms, about 5 h 5 min.
                PowerModeTimer = new Timer(_wmiNoticeMightLostSamplingRate * 305u * 1000u);
                PowerModeTimer.Elapsed += OnPowerModeChangedCheckTimerTick;
                PowerModeTimer.AutoReset = true;
            }

            ResetTimers();
        }

        /// <summary>
        /// PowerModeChangedイベントとタイマの登録を解除する
        /// </summary>
        private void FinalizeForWmiNoticeMightLost()
        {
            // Undoes InitializeForWmiNoticeMightLost and also removes the battery timer.
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            UnsetBatteryPollingTimer();
            if (PowerModeTimer != null)
            {
                PowerModeTimer.Stop();
                PowerModeTimer.Elapsed -= OnPowerModeChangedCheckTimerTick;
                PowerModeTimer.Dispose();
                PowerModeTimer = null;
            }
        }

        /// <summary>
        /// Any exception, such as a service that does not exist, is reported as not running.
        /// </summary>
        private bool IsServiceRunning(string name)
        {
            try
            {
                using (ServiceController serviceController = new ServiceController(name))
                {
                    return serviceController.Status == ServiceControllerStatus.Running;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The watcher is torn down only when it has no Site and both named services are running.
        /// Otherwise it is kept, and a later RegisterWMIEvent reuses it by returning early. The
        /// scope reference is dropped in every case, and exceptions are only logged.
        /// </summary>
        private void UnRegisterWMIEvent()
        {
            try
            {
                if (ECPM1Watcher != null)
                {
                    if (ECPM1Watcher.Site==null && IsServiceRunning(Strings.DriverServiceName()) && IsServiceRunning(Strings.MonitorServiceName()))
                    {
                        ECPM1Watcher.Stop();
                        ECPM1Watcher.EventArrived -= OnReceiveECPM1Message;
                        ECPM1Watcher.Dispose();
                        ECPM1Watcher = null;
                    }
                }

                EcScope = null;
            }
            catch (Exception e)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.UnregisterWmiEventErrorLogPrefix() + e.Message + Strings.StackTraceLogSeparator() + e.StackTrace);
            }
        }
        /// <summary>
        /// 指定した名前空間の指定した非同期イベントをウォッチする
        /// </summary>
        private void RegisterWMIEvent()
        {
            // Returns without change when a watcher exists, so repeated starts do not add more
            // event handlers.
            if (ECPM1Watcher != null)
            {
                return;
            }

            try
            {
                var hostname = Strings.WmiHostName();
                if (!hostname.Equals(Strings.WmiHostName(), StringComparison.OrdinalIgnoreCase))
                {
                    var connectionOptions = new ConnectionOptions();
                    connectionOptions.Username = Strings.DefaultClientId();
                    connectionOptions.Password = Strings.DefaultClientId();
                    connectionOptions.Authority = Strings.WmiAuthority();
                    EcScope = new ManagementScope(string.Format(Strings.WmiScopePathFormat(), hostname), connectionOptions);
                }
                else
                {
                    EcScope = new ManagementScope(string.Format(Strings.WmiScopePathFormat(), hostname), null);
                }

                // Connect must succeed before the watcher is built. If it throws, the watcher
                // field stays null and a later start tries again. Events go to
                // OnReceiveECPM1Message.
                EcScope.Connect();
                ECPM1Watcher = new ManagementEventWatcher(EcScope, new EventQuery(Strings.WmiEventQuery()));
                ECPM1Watcher.EventArrived += OnReceiveECPM1Message;
                ECPM1Watcher.Start();
            }
            catch (Exception e)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.RegisterWmiEventErrorLogPrefix() + e.Message + Strings.StackTraceLogSeparator() + e.StackTrace);
            }
        }

        /// <summary>
        /// センサデータを ECから取得する
        /// </summary>
        private bool ReceiveSensorDataFromEC(out byte[] bufOut, out int receivedSize)
        {
            // Tries up to 7 times. Each try sends a one-byte zero buffer with the notify command
            // and asks for a 4096-byte result. The result's first byte is a status, and 0 ends
            // with success; any other status or a failed call is logged and retried. On final
            // failure the out values are reset to null and 0.
            try
            {
                if (DriverInstallFailed)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Strings.DriverUnavailableLog());
                }
                else
                {
                    for (uint i = 0; i < commandSendMaxTryCount; i++)
                    {
                        var WriteReadBuf = new byte[1];

                        byte[] recvBuf;
                        var res = this._wmi.ExecuteWmiMethod(WmiCommandECNotify, WmiCommandTypeNotify, 1u, SizeOut.SIZE_4096, WriteReadBuf, out recvBuf);
                        if (res)
                        {
                            bufOut = recvBuf;
                            // The size is fixed instead of taken from the buffer, so the parser
                            // reads the first 4065 bytes.
                            receivedSize = SensorDataReadSize;
                            // The whole buffer is hex-dumped at debug level on every successful
                            // call, retries included.
                            string hexDump = BitConverter.ToString(bufOut);
                            Logger.Instance.WriteLog(ErrorLevel.Debug, hexDump);
                            var retCode = Convert.ToInt32(recvBuf[0]);
                            if (retCode == 0x00)
                            {
                                return true;
                            }
                            else
                            {
                                Logger.Instance.WriteLog(ErrorLevel.Warning, Strings.ReceiveSensorDataRetryLogPrefix() + retCode.ToString() + Strings.ReceiveSensorDataRetryLogSuffix());
                            }
                        }
                        else
                        {
                            Logger.Instance.WriteLog(ErrorLevel.Warning, Strings.ReceiveSensorDataWmiFailedLog());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ReceiveSensorDataErrorLogPrefix() + e.Message + Strings.StackTraceLogSeparator() + e.StackTrace);
            }
            Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ReceiveSensorDataFailedLog());
            bufOut = null;
            receivedSize = 0;
            return false;
        }

        /// <summary>
        /// 受信したセンサ情報を解析する
        /// </summary>
        private bool InsertOrUpdateSensorDataEx(byte[] sensorData, int size, bool isTimerTriggeredUpdate, ref List<IDataElement> dataElements)
        {
            //デバイスがスマートバッテリに対応しているかどうかを確認
            bool isSmartBatterySupported = BiosHelper.IsSmartBatterySupported();

            // Buffer layout: an optional leading status byte, skipped unless DriverInstallFailed,
            // then records of a type byte, a length byte and that many content bytes. pos mirrors
            // the stream position, and each step checks that the record fits within size before
            // reading. Example: after the status byte, a PCM_SENSOR header with length 0x10 moves
            // pos from 1 to 3 to 19 and parses 16 content bytes. Returns false only on an
            // exception; a buffer with no records still returns true.
            int pos = 0;
            using (var memoryStream = new MemoryStream(sensorData, 0, size))
            {
                if (!DriverInstallFailed)
                {
                    var responseMarkBytes = new byte[1];
                    memoryStream.Read(responseMarkBytes, 0, 1);
                    ++pos;
                }
                var headerBytes = new byte[2];
                try
                {
                    // At least two bytes must remain for a header, and a short read also ends the
                    // loop.
                    while (pos + 2 <= size)
                    {
                        if (memoryStream.Read(headerBytes, 0, 2) != 2)
                        {
                            break;
                        }
                        DataType type = (DataType)headerBytes[0];
                        // 0xFF marks the end of the records. Every path through this block breaks,
                        // and isTimerTriggeredUpdate only adds console and log output.
                        if (headerBytes[0] == 0xFF)
                        {
                            int readsize = 12;
                            if (pos + 2 + readsize > size)
                            {
                                break;
                            }
                            Logger.Instance.WriteLog(ErrorLevel.Warning, Strings.EndMarkLogPrefix() + pos.ToString());
                            if (!(pos < size && isTimerTriggeredUpdate))
                            {
                                break;
                            }
                            Console.WriteLine(Strings.EndMarkConsolePrefix() + pos.ToString());
                            Logger.Instance.WriteLog(ErrorLevel.Warning, Strings.EndMarkTimerLogPrefix() + pos.ToString());
                            break;
                        }
                        // Unknown records are skipped as a fixed 12 bytes, ignoring their length
                        // byte. A record that would run past size ends parsing.
                        if (type == DataType.DATA_UNKNOWN)
                        {
                            int readsize = 12;   // サイズはPcmSampleDataのサイズとする
                            if (pos + 2 + readsize > size)
                            {
                                break;
                            }
                            var skipBytes = new byte[readsize];
                            memoryStream.Read(skipBytes, 0, readsize);
                            pos = pos + 2 + readsize;
                        }
                        else
                        {
                            pos += 2;
                            // A zero length consumes only the header. A length that would run past
                            // size ends parsing.
                            int len = Convert.ToInt32(headerBytes[1]);
                            if (len > 0)
                            {
                                if (pos + len > size)
                                {
                                    break;
                                }
                                var contentBlock = new byte[len];
                                if (memoryStream.Read(contentBlock, 0, len) == len)
                                {
                                    pos = pos + len;

                                    // Only the two PCM types are parsed; the content of any other
                                    // known type is read and dropped.
                                    if (type == DataType.PCM_SENSOR || type == DataType.PCM_CHARGER)
                                    {
                                        // Clears cached time zone data, so local time conversions
                                        // during parsing see any zone change made while running.
                                        TimeZoneInfo.ClearCachedData();
                                        // The collector is looked up with the original type.
                                        // Without smart battery support, only the type passed to
                                        // the parser switches to its DT_ variant.
                                        var dataCollector = DataCollectorFactory.GetCollector(type);
                                        if (!isSmartBatterySupported)
                                        {
                                            switch (type)
                                            {
                                                case DataType.PCM_SENSOR:
                                                    type = DataType.DT_PCM_SENSOR;
                                                    break;
                                                case DataType.PCM_CHARGER:
                                                    type = DataType.DT_PCM_CHARGER;
                                                    break;
                                            }
                                        }
                                        dataCollector.ParseBinaryData(contentBlock, len, type, ref dataElements);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Strings.ParseSensorDataErrorLogPrefix() + e.Message + Strings.StackTraceLogSeparator() + e.StackTrace);
                    return false;
                }
            }

            Logger.Instance.WriteLog(ErrorLevel.Info, Strings.ParseSensorDataSucceededLog());
            return true;
        }

        /// <summary>
        /// センサ情報をDBに保存
        /// </summary>
        private bool ReceiveSensorDataFromECAndInsertOrUpdateSensorDataEx(bool isTimerTriggeredUpdate = false)
        {
            // The named update mutex serialises the whole read, parse and insert path across the
            // event thread, the timer threads and any process using the same name.
            using (var updateMutex = new System.Threading.Mutex(false, m_UpdateMutexName))
            {
                try
                {
                    if (!updateMutex.WaitOne())
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Error, Strings.UpdateMutexWaitFailedLog());
                        return false;
                    }
                    byte[] sensorData;
                    int receivedSize;
                    // WMI経由でECRAM内のデータを取得
                    if (ReceiveSensorDataFromEC(out sensorData, out receivedSize))
                    {
                        var dataElements = new List<IDataElement>();
                        // ECRAMのデータを解析
                        if (InsertOrUpdateSensorDataEx(sensorData, receivedSize, isTimerTriggeredUpdate, ref dataElements))
                        {
                            // Each element adds itself to the visitor, which writes everything in
                            // one InsertData call. Nothing is written when fetching or parsing
                            // failed.
                            IBulkDataVisitor visitor = new BulkDataVisitor();
                            foreach (var data in dataElements)
                            {
                                data.Accept(visitor);
                            }
                            visitor.InsertData();

                            Logger.Instance.WriteLog(ErrorLevel.Info, Strings.SaveSensorDataSucceededLog());
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Strings.SaveSensorDataErrorLogPrefix() + e.Message + Strings.StackTraceLogSeparator() + e.StackTrace);
                }
                finally
                {
                    updateMutex.ReleaseMutex();
                }
            }
            // Reached on mutex failure, fetch failure, parse failure or an exception.
            return false;
        }

        /// <summary>
        /// WMIイベントにより起動
        /// ECRAM更新事象通知（WMI通知）
        /// </summary>
        private void OnReceiveECPM1Message(object sender, EventArrivedEventArgs e)
        {
            // Runs for each EC event. Both timers are restarted first, so the fallback reads stay
            // quiet while events keep arriving. The read then runs with isTimerTriggeredUpdate set
            // to true.
            Logger.Instance.WriteLog(ErrorLevel.Info, Strings.WmiEventReceivedLog());
            ResetTimers();
            ReceiveSensorDataFromECAndInsertOrUpdateSensorDataEx(true);
        }
    }
}
