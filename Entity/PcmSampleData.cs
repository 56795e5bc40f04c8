/*
 * Holds one measurement record: bus, current and power readings as doubles, with a power state,
 * instance number, sample and collect times, and a chip type.
 */
using System;

namespace PCM.Context.Entity
{
    public class PcmSampleData
    {
        public string SchemaVersion { get; set; }
        public DateTime SampleTime { get; set; }
        public uint Instance { get; set; }
        public string PowerState { get; set; }
        public double Bus { get; set; }
        public double Current { get; set; }
        public double Power { get; set; }

        public int ChipTypeId { get; set; }

        public DateTime CollectTime { get; set; }
        public long Duration { get; set; }

        /// <summary>
        /// Set independently of ChipTypeId, and nothing here keeps the two consistent.
        /// </summary>
        public virtual ChipType ChipType { get; set; }

        public int TimeZone { get; set; }
        public uint CollectFrequency { get; set; }
    }
}
