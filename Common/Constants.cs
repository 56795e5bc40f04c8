using System;
using System.IO;

namespace DateCollection.Common
{
    public static class Constants
    {
        /// <summary>
        /// config file beside the assemblies
        /// </summary>
        public static readonly string DATA_CONFIG_FILENAME = Path.DirectorySeparatorChar + "DataConfig.json";
        /// <summary>
        /// Top-level keys of DataConfig.json. ContainsKey and the JObject indexer match them
        /// case-sensitively.
        /// </summary>
        public const string LOG_LEVEL = "LogLevel";
        public const string COLLECTORS = "Collectors";
        public const string COLLECTOR_TYPE = "Type";
        public const string COLLECTOR_VERSION = "Version";
        public const string COLLECTOR_CONFIG = "Config";
        public const string COLLECTOR_FREQUENCY = "CollectFrequency";
        public const string AGGREGATE_FREQUENCY = "AggregateFrequency";
        public const string RETENTION_MONTH = "RetentionMonth";
        public const string MOCK_DATA = "MockData";
        /// <summary>
        /// A collector entry whose Type equals this value becomes DataConfigManager.pcmInfo.
        /// </summary>
        public const string POWER_COLLECTOR_TYPE = "PCM";

        /// <summary>
        /// status file
        /// </summary>
        public const string AGENT_NAME = "agent";
        /// <summary>
        /// Keys of every agent entry in the status file. CheckStatus treats an entry that lacks
        /// either key as invalid.
        /// </summary>
        public const string AGENT_START_TIME = "startTime";
        /// <summary>
        /// DecryptDataBytes also returns this for a missing file, while a file it cannot decrypt
        /// gives null. CheckStatus relies on that difference.
        /// </summary>
        public const string STATUS_BLANK = "";

        /// <summary>
        /// log
        /// </summary>
        public const string LOG_FILENAME = "DataCollection.log";
        /// <summary>
        /// Log name after SetClientID: client "A1" gives "DataCollection_A1.log". LogRecycle
        /// matches prefix + "*" + extension to find rotated files.
        /// </summary>
        public const string DATA_COLLECTION_LOG_MAC_PRE = "DataCollection_";
        public const string LOG_FILE_EXTENSION = ".log";
        public const string WILDCARD = "*";
        /// <summary>
        /// Fourteen digits with no separators, appended straight after the log name when the file
        /// is rotated.
        /// </summary>
        public const string LOG_TIME_FORMAT = "yyyyMMddHHmmss";
        public const string TIME_FORMAT_WITH_MS = "yyyy-MM-dd HH:mm:ss.fff";
        public const string LOG_PRE_LEFT = "[";
        public const string LOG_PRE_MIDDLE = "][";
        public const string LOG_PRE_RIGHT = "]";
        public const string LOG_MAC_LEFT = "[";
        public const string LOG_MAC_MID = "[";
        public const string LOG_MAC_RIGHT = "] ";

        /// <summary>
        /// sample data files
        /// </summary>
        public const string UNDER_LINE = "_";
        /// <summary>
        /// RecycleSampleData parses the text after the last underscore of a file name with exactly
        /// this format. Names that do not match are never deleted.
        /// </summary>
        public const string FILE_NAME_DATETIME_FORMAT = "yyyyMMdd";

        /// <summary>
        /// folder permission
        /// </summary>
        public const string ADMINS = "BUILTIN\\Administrators";
        public const string USERS = "BUILTIN\\Users";

        /// <summary>
        /// WMI query for the smart battery
        /// </summary>
        public const string QUERY_CMD_STRING = "SELECT * FROM Win32_Battery";

        /// <summary>
        /// data element display
        /// </summary>
        public static readonly string NEW_LINE = Environment.NewLine;
        public const string COMMA = ", ";
        public const string SCHEMA_VERSION_DISPLAY = "SchemaVersion: ";
        /// <summary>
        /// Strings with {0} are composite formats for string.Format. The others are plain prefixes.
        /// </summary>
        public const string SAMPLE_TIME_DISPLAY = "SampleTime: {0:yyyy-MM-dd HH:mm:ss}, ";
        public const string TIME_ZONE_DISPLAY = "TimeZone: {0}, ";
        public const string POWER_STATE_DISPLAY = "PowerState: ";
        public const string BUS_DISPLAY = "Bus: {0}, ";
        public const string CURRENT_DISPLAY = "Current: {0}, ";
        public const string POWER_DISPLAY = "Power: {0}, ";
        public const string DURATION_DISPLAY = "Duration: {0}, ";
        public const string TELEMETRY_TYPE = "TelemetryType: ";
        public const string COLLECTFREQUENCY_DISPLAY = "CollectFrequency: {0}";

        /// <summary>
        /// log messages
        /// </summary>
        public const string FILE_NOT_EXIST = "File does not exist: ";
        public const string FAILED_TO_READ_FILE = "Failed to read file: ";
        public const string CONFIG_FIL_FOR_MSI = "Config file not found, reinstall the MSI.";
        public const string SIG_VALID_FAIL = "Config file signature is invalid.";
        public const string FAILED_TO_LOAD_CONFIG = "Failed to load config: ";
        public const string FAILED_TO_GET_CONFIG = "Failed to get collector config: ";
        public const string FAIL_TO_RECYCLE_DATA = "Failed to recycle sample data: ";
        public const string DEUBG_FILE_EXIST_BUT_INVALID = "Status file exists but is invalid, rebuilt.";
        public const string FAILED_TO_SET_STATUS = "Failed to set start status: ";
        public const string FAILED_TO_REMOVE_STATUS = "Failed to remove start status: ";
        public const string FAILED_TO_CHECK_STATUS_DECRYPT = "Failed to decrypt status file.";
        public const string STATUS_MISS_AGENT = "Status file misses the agent.";
        public const string STATUS_MISS_START_TIME = "Status file misses the start time.";
        public const string FAILED_TO_CHECK_STATUS = "Failed to check status file: ";
        public const string FAILED_TO_READ_STATUS = "Failed to read status file: ";
        public const string FALIED_TO_CREATE_STATUS_DICT = "Failed to create status dictionary: ";
        public const string FAILED_TO_WRITE_STATUS = "Failed to write status file: ";
        public const string FAILED_TO_WRTE_LOG = "Failed to write log: ";
        public const string SET_ATTR_FAILED = "Failed to set folder attributes.";
        public const string FAILED_TO_CREATE_DIR = "Failed to create directory ";
        public const string FOR_DIR = ": ";
        public const string FAILED_TO_QUERY = "Failed to query WMI: ";
        public const string FAILED_TO_ENCRYPT = "Failed to encrypt data: ";
        public const string FAILED_TO_DECRYPT = "Failed to decrypt file: ";
        public const string FAILED_TO_VERIFY_LIB = "Failed to verify library: ";
        /// <summary>
        /// Placed between FAILED_TO_VERIFY_LIB and the file path.
        /// </summary>
        public const string INVALID_STRONG_NAME = "invalid strong-name signature ";

        /// <summary>
        /// PCM data collector messages
        /// </summary>
        public const string EC_SAMPLING_RATE = "EC sampling rate from config: ";
        public const string FAILED_PARSE_BINARY = "Failed to parse binary data: ";
        public const string LAST_QUERY_TIME = "Last query time: ";
        public const string LOCAL_TIME = ", first new sample: ";
        public const string LAST_LOCAL_TIME = ", last new sample: ";
        public const string QUERY_TIME = "Query time: ";
        public const string TO = " to ";
        public const string QUERY_TIME_LIST = "Queried samples: ";
        public const string FAILED_INSERT = "Failed to insert sample data: ";
        public const string VDD_SAMPLING = "Set EC sampling config.";
        public const string STOP_SAMPLING = "Failed to set EC sampling config.";
        public const string START_TASK = "Start EC sampling.";
        public const string START_TASK_FAILED = "Failed to start EC sampling.";
        public const string STOP_TASK = "Stop EC sampling.";
    }
}
