namespace PCMDataCollector
{
    public static class PCMDataConstants
    {
        /// <summary>
        /// Schema Version of the PCM data
        /// </summary>
        public const string schemaVersion = "1.0";

        /// <summary>
        /// sample data folder, one sub folder per client
        /// </summary>
        public const string PCM_DATA_DIR = "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector\\PcmData";
        /// <summary>
        /// Base name of the per-day sample files. The day is added to it as a suffix.
        /// </summary>
        public const string SAMPLE_DATA_FILENAME = "PcmSampleData.json";
        /// <summary>
        /// Holds one JSON DateTime per client.
        /// </summary>
        public const string LAST_QUERY_FILENAME = "LastQueryTime.json";
    }
}
