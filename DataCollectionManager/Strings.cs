namespace DataCollectionManager
{
    /// <summary>
    /// CollectorManager と WmiInterface で使う文字列（ファイル名、ミューテックス名、WMI クエリ、ログ）
    /// </summary>
    public static class Strings
    {
        // ファイル名・クライアント
        public static string SupportedCollectorTypesFileName() => "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector\\SupportedCollectorTypes.txt";
        public static string CachedSupportedCollectorTypesFileName() => "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector\\CachedSupportedCollectorTypes.txt";
        /// <summary>
        /// The prefix ends with a backslash, so a name appended to it lands inside the folder.
        /// </summary>
        public static string ClientFilePrefix() => "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector\\";
        /// <summary>
        /// The suffixes begin with an underscore, which separates them from whatever is placed
        /// before them.
        /// </summary>
        public static string SupportedCollectorTypesFileSuffix() => "_SupportedCollectorTypes.txt";
        public static string CachedSupportedCollectorTypesFileSuffix() => "_CachedSupportedCollectorTypes.txt";
        public static string DefaultClientId() => "DataCollectionManager";

        // ミューテックス名
        public static string UpdateMutexName() => "Global\\TelemetryDataCollectorUpdateMutex";
        /// <summary>
        /// The Global\ prefix puts a mutex name in the global kernel namespace, so every session
        /// shares it, not only the caller's.
        /// </summary>
        public static string HWInterfaceMutexName() => "Global\\TelemetryDataCollectorHWInterfaceMutex";

        // 外部ライブラリ（実行フォルダからの相対パス）
        public static string ExternalLibrary1() => "\\DateCollection.Common.dll";
        /// <summary>
        /// Each name starts with a backslash, so the folder it is appended to must not end with
        /// one.
        /// </summary>
        public static string ExternalLibrary2() => "\\PCMDataCollector.dll";
        public static string ExternalLibrary3() => "\\PCM.Context.Entity.dll";

        // サービス名
        public static string DriverServiceName() => "TelemetryDriverService";
        public static string MonitorServiceName() => "TelemetryMonitorService";

        // WMI クエリ・プロパティ
        public static string DriverQuery() => "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0";
        public static string DriverPropertyName() => "HardwareID";
        public static string DriverIdentifier() => "ACPI\\IXV0C15";
        public static string ModelQuery() => "SELECT * FROM Win32_ComputerSystem";
        public static string ModelPropertyName() => "SystemFamily";
        public static string ModelIdentifier() => "103C_5336AN";
        /// <summary>
        /// "." is WMI's name for the local computer. Formatting WmiScopePathFormat with it gives
        /// \\.\root\wmi.
        /// </summary>
        public static string WmiHostName() => ".";
        public static string WmiAuthority() => "ntlmdomain:";
        /// <summary>
        /// After C# unescaping the text is \\{0}\root\wmi, where {0} takes the host name.
        /// </summary>
        public static string WmiScopePathFormat() => "\\\\{0}\\root\\wmi";
        public static string WmiEventQuery() => "SELECT * FROM hpqBEvnt";

        // BIOS インターフェース（WmiInterface）
        public static string WmiNamespace() => "root\\wmi";
        public static string BiosInterfaceQuery() => "SELECT * FROM hpqBIntM";
        /// <summary>
        /// This uses the namespace:class form. WmiInterface creates the input object from this
        /// class.
        /// </summary>
        public static string BiosDataInClass() => "root\\wmi:hpqBDataIn";
        /// <summary>
        /// WmiInterface appends the numeric SizeOut value to pick the method, so a SizeOut whose
        /// value is 4 gives hpqBIOSInt4.
        /// </summary>
        public static string BiosMethodPrefix() => "hpqBIOSInt";
        /// <summary>
        /// This is sent as ASCII bytes in the Sign property, one byte per character.
        /// </summary>
        public static string BiosSign() => "SECU";
        public static string BiosSignPropertyName() => "Sign";
        public static string BiosCommandPropertyName() => "Command";
        public static string BiosCommandTypePropertyName() => "CommandType";
        public static string BiosSizePropertyName() => "Size";
        /// <summary>
        /// hpqBData is a property inside the input object, while InData is the method parameter
        /// that carries the whole object.
        /// </summary>
        public static string BiosDataInPropertyName() => "hpqBData";
        public static string BiosInParameterName() => "InData";
        public static string BiosOutParameterName() => "OutData";
        /// <summary>
        /// This is read from the OutData object. Any nonzero value makes the call count as failed.
        /// </summary>
        public static string BiosReturnCodePropertyName() => "rwReturnCode";
        /// <summary>
        /// This is read only when the method's output size is not SIZE_0.
        /// </summary>
        public static string BiosDataOutPropertyName() => "Data";

        // ログ
        public static string LogSuffix() => "]";
        public static string StackTraceLogSeparator() => " StackTrace: ";
        public static string VersionLogPrefix() => "DataCollectionManager version: ";
        public static string DriverInstallFailedLog() => "Driver install failed";
        public static string DriverInstallSucceededLog() => "Driver install succeeded";
        public static string RunAsAdminLog() => "Running as administrator";
        public static string NotRunAsAdminLog() => "Not running as administrator";
        public static string SupportedCollectorLogPrefix() => "Supported collector: [";
        public static string OtherDeviceActiveLog() => "The EC answered 0xFF: another device is active";
        public static string LoadSupportedCollectorTypesLog() => "Load the supported collector types from the file";
        public static string NoSupportedCollectorTypesLog() => "No supported collector types";
        public static string PowerOnlineLog() => "Power line status: Online";
        public static string PowerOfflineLog() => "Power line status: Offline";
        public static string PowerResumeLog() => "Power mode changed: Resume";
        public static string PowerStatusChangeLog() => "Power mode changed: StatusChange";
        public static string PowerSuspendLog() => "Power mode changed: Suspend";
        public static string DriverPropertyMissingLog() => "The driver has no hardware ID";
        public static string DriverQueryErrorLog() => "Failed to query the driver: ";
        public static string ModelDetectedLog() => "Supported model detected";
        public static string ModelPropertyMissingLog() => "The computer system has no system family";
        public static string ModelQueryErrorLog() => "Failed to query the model: ";
        public static string ModelNotDetectedLog() => "Supported model not detected";
        public static string ECStopOperationFailedLog() => "Failed to stop the EC operation";
        public static string ECStopOperationLogPrefix() => "Stop the EC operation: [";
        public static string EcWriteFailedLog() => "Failed to write to the EC";
        /// <summary>
        /// Combined as prefix + written value + separator + read value, giving "EC verify mismatch,
        /// written: 5 read: 7".
        /// </summary>
        public static string EcVerifyMismatchLogPrefix() => "EC verify mismatch, written: ";
        public static string EcVerifyMismatchLogSeparator() => " read: ";
        public static string EcWriteSucceededLogPrefix() => "EC write succeeded: ";
        public static string EcWriteRetryLog() => "Retry the EC write";
        public static string EcConfigWriteSucceededLog() => "EC config write succeeded";
        public static string EcConfigWriteFailedLog() => "EC config write failed";
        public static string PermissionDeniedLog() => "Permission denied: run as administrator";
        public static string StartNotSupportedLogPrefix() => "Start: [";
        public static string StopNotSupportedLogPrefix() => "Stop: [";
        /// <summary>
        /// Combined as "Start: [" + first value + "] is not supported: [" + second value +
        /// LogSuffix.
        /// </summary>
        public static string NotSupportedLogInfix() => "] is not supported: [";
        public static string AlreadyStartedLogPrefix() => "Collector [";
        public static string AlreadyStartedLogSuffix() => "] is already started";
        public static string NotStartedLogPrefix() => "Collector [";
        public static string NotStartedLogSuffix() => "] is not started";
        public static string ExternalLibraryVerifyFailedLog() => "Failed to verify the external libraries";
        public static string MutexWaitFailedLog() => "Failed to wait for the HW interface mutex";
        public static string StartingCollectingLog() => "Start collecting";
        public static string StartCollectingSucceededLog() => "Start collecting succeeded";
        public static string StartCollectingFailedLog() => "Start collecting failed";
        public static string StartCollectingFinishedLog() => "Start collecting finished";
        public static string StartCollectingErrorLogPrefix() => "Start collecting error: ";
        public static string ClientStoppedLogPrefix() => "Client [";
        /// <summary>
        /// This sits between ClientStoppedLogPrefix and the client id.
        /// </summary>
        public static string ClientStoppedLogSuffix() => "] stopped, other clients are still collecting";
        public static string StopCollectingSucceededLog() => "Stop collecting succeeded";
        public static string StopCollectingFailedLog() => "Stop collecting failed";
        public static string StopCollectingErrorLogPrefix() => "Stop collecting error: ";
        public static string BatteryLowLogPrefix() => "Battery low, charge status: ";
        /// <summary>
        /// Combined as prefix + charge status + " life: " + life + "%".
        /// </summary>
        public static string BatteryLowLogInfix() => " life: ";
        public static string BatteryLowLogSuffix() => "%";
        public static string ECStartCheckLog() => "EC start check";
        public static string ECStartCheckFailedLog() => "EC start check failed";
        public static string PowerModeTimerLog() => "No WMI notification within the sampling time, read the EC data";
        public static string UnregisterWmiEventErrorLogPrefix() => "Failed to unregister the WMI event: ";
        public static string RegisterWmiEventErrorLogPrefix() => "Failed to register the WMI event: ";
        public static string DriverUnavailableLog() => "The driver is not available";
        /// <summary>
        /// The prefix and suffix wrap a value in parentheses, giving "EC data not ready (3),
        /// retry".
        /// </summary>
        public static string ReceiveSensorDataRetryLogPrefix() => "EC data not ready (";
        public static string ReceiveSensorDataRetryLogSuffix() => "), retry";
        public static string ReceiveSensorDataWmiFailedLog() => "Failed to read the EC data through WMI";
        public static string ReceiveSensorDataErrorLogPrefix() => "Read EC data error: ";
        public static string ReceiveSensorDataFailedLog() => "Failed to read the EC data";
        public static string EndMarkLogPrefix() => "End mark at ";
        /// <summary>
        /// This has the same text as the log prefix above but is used for console output.
        /// </summary>
        public static string EndMarkConsolePrefix() => "End mark at ";
        public static string EndMarkTimerLogPrefix() => "End mark on timer update at ";
        public static string ParseSensorDataErrorLogPrefix() => "Parse EC data error: ";
        public static string ParseSensorDataSucceededLog() => "Parse EC data succeeded";
        public static string UpdateMutexWaitFailedLog() => "Failed to wait for the update mutex";
        public static string SaveSensorDataSucceededLog() => "Save EC data succeeded";
        public static string SaveSensorDataErrorLogPrefix() => "Save EC data error: ";
        public static string WmiEventReceivedLog() => "WMI event received";
        public static string WmiMethodFailedLogPrefix() => "BIOS WMI method failed, return code: ";
        public static string BiosInterfaceNotFoundLog() => "BIOS WMI interface not found";
        public static string WmiMethodErrorLogPrefix() => "BIOS WMI method error: ";
    }
}
