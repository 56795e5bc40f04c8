using System;
using DateCollection.Common;
using PCMDataCollector.Common.Enums;

namespace PCMDataCollector
{
    /// <summary>
    /// PCM Data
    /// </summary>
    public class PCMDataClass
    {
        /// <summary>
        /// Schema Version
        /// </summary>
        public string SchemaVersion { get; set; }

        /// <summary>
        /// Batch Data Index
        /// </summary>
        public int BatchDataIndex { get; set; }

        /// <summary>
        /// Power State
        /// </summary>
        public string PowerState { get; set; }

        /// <summary>
        /// Bus
        /// </summary>
        public double Bus { get; set; }

        /// <summary>
        /// Current
        /// </summary>
        public double Current { get; set; }

        /// <summary>
        /// Power
        /// </summary>
        public double Power { get; set; }

        /// <summary>
        /// Telemetry Type (PCH)
        /// </summary>
        public string TelemetryType { get; set; }

        /// <summary>
        /// Sample Time
        /// </summary>
        public DateTime SampleTime { get; set; }

        /// <summary>
        /// Time Zone
        /// </summary>
        public int TimeZone { get; set; }

        /// <summary>
        /// Collect Frequency
        /// </summary>
        public uint CollectFrequency { get; set; }

        /// <summary>
        /// Collect Time
        /// </summary>
        public DateTime CollectTime { get; set; }

        /// <summary>
        /// Duration in milliseconds
        /// </summary>
        public long Duration { get; set; }
    }
}
