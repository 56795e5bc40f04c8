using System;
using System.Collections.Generic;
using PCM.Context.Entity;

namespace PCMDataCollector
{
    /// <summary>
    /// PCM sample data store of one client
    /// </summary>
    public interface IPcmSampleDataRepository
    {
        string clientID { get; }

        /// <summary>
        /// Returns those of the given times that already have a stored sample.
        /// </summary>
        List<DateTime> FindExistingRecords(List<DateTime> sampleTimes);

        /// <summary>
        /// Marks the stored samples at these times as collected again now.
        /// </summary>
        void UpdateExistingRecords(List<DateTime> sampleTimes);

        void RecyclePcmSampleData(DateTime latestSampleTime);

        void BulkInsertPcmSampleData(List<PcmSampleData> pcmSampleDataList);

        DateTime? GetLastQueryTime();

        void SetLastQueryTime(DateTime lastQueryTime);

        List<PCMDataClass> QueryTimeRangePcmSampleData(DateTime startTime, DateTime endTime);
    }
}
