using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DateCollection.Common;
using Newtonsoft.Json;
using PCM.Context.Entity;

namespace PCMDataCollector
{
    /// <summary>
    /// PCM sample data of one client: a JSON file a day and the last query time
    /// </summary>
    public class PcmSampleDataRepository : IPcmSampleDataRepository
    {
        private readonly string dataDir;

        public string clientID { get; }

        public PcmSampleDataRepository(string clientID)
        {
            this.clientID = clientID;
            this.dataDir = Path.Combine(PCMDataConstants.PCM_DATA_DIR, clientID);
            // No-op if the folder exists. Created up front so the file writes below need no folder
            // check.
            Directory.CreateDirectory(this.dataDir);
        }

        public List<DateTime> FindExistingRecords(List<DateTime> sampleTimes)
        {
            // Reads each distinct day once. Intersect returns each found time only once, even if
            // it is stored twice.
            return sampleTimes.Select(t => t.Date).Distinct().SelectMany(ReadDay).Select(s => s.SampleTime).Intersect(sampleTimes).ToList();
        }

        /// <summary>
        /// the stored samples of these times are collected again now
        /// </summary>
        public void UpdateExistingRecords(List<DateTime> sampleTimes)
        {
            foreach (DateTime day in sampleTimes.Select(t => t.Date).Distinct())
            {
                List<PcmSampleData> samples = ReadDay(day);
                List<PcmSampleData> existing = samples.Where(s => sampleTimes.Contains(s.SampleTime)).ToList();
                if (existing.Count > 0)
                {
                    // All matching copies get the current UTC time. Days without a match are not
                    // rewritten.
                    existing.ForEach(s => s.CollectTime = DateTime.UtcNow);
                    WriteDay(day, samples);
                }
            }
        }

        /// <summary>
        /// delete the day files older than the configured retention
        /// </summary>
        public void RecyclePcmSampleData(DateTime latestSampleTime)
        {
            PCMInfo cfg = DataConfigManager.Instance.pcmInfo;
            if (cfg != null)
            {
                // Without a config, nothing is deleted.
                FileUtil.RecycleSampleData(latestSampleTime, cfg.Config.RetentionMonth, this.dataDir);
            }
        }

        public void BulkInsertPcmSampleData(List<PcmSampleData> pcmSampleDataList)
        {
            // Appends without a duplicate check. InsertDataSync filters out times that are already
            // stored.
            foreach (IGrouping<DateTime, PcmSampleData> day in pcmSampleDataList.GroupBy(s => s.SampleTime.Date))
            {
                List<PcmSampleData> samples = ReadDay(day.Key);
                foreach (PcmSampleData sample in day)
                {
                    // Filled from the id so the name is saved in the file. Queries read
                    // TelemetryType back from ChipType.Name.
                    sample.ChipType = new ChipType { Id = sample.ChipTypeId, Name = ((DataType)sample.ChipTypeId).ToString() };
                    samples.Add(sample);
                }
                WriteDay(day.Key, samples);
            }
        }

        public DateTime? GetLastQueryTime()
        {
            string file = Path.Combine(this.dataDir, PCMDataConstants.LAST_QUERY_FILENAME);
            // Null when the file is missing, so the first query covers only the new samples.
            return File.Exists(file) ? JsonConvert.DeserializeObject<DateTime?>(File.ReadAllText(file)) : null;
        }

        public void SetLastQueryTime(DateTime lastQueryTime)
        {
            File.WriteAllText(Path.Combine(this.dataDir, PCMDataConstants.LAST_QUERY_FILENAME), JsonConvert.SerializeObject(lastQueryTime));
        }

        public List<PCMDataClass> QueryTimeRangePcmSampleData(DateTime startTime, DateTime endTime)
        {
            List<PcmSampleData> samples = new List<PcmSampleData>();
            // Reads one file per calendar day, both ends included. Missing days read as empty.
            for (DateTime day = startTime.Date; day <= endTime.Date; day = day.AddDays(1))
            {
                samples.AddRange(ReadDay(day));
            }

            // Both bounds are inclusive and results are sorted by time. A sample without ChipType
            // gets a null TelemetryType.
            return samples.Where(s => s.SampleTime >= startTime && s.SampleTime <= endTime).OrderBy(s => s.SampleTime).Select(s => new PCMDataClass
            {
                SchemaVersion = s.SchemaVersion,
                PowerState = s.PowerState,
                Bus = s.Bus,
                Current = s.Current,
                Power = s.Power,
                TelemetryType = s.ChipType?.Name,
                SampleTime = s.SampleTime,
                TimeZone = s.TimeZone,
                CollectFrequency = s.CollectFrequency,
                CollectTime = s.CollectTime,
                Duration = s.Duration
            }).ToList();
        }

        private string DayFile(DateTime day)
        {
            return FileUtil.AddSuffix(Path.Combine(this.dataDir, PCMDataConstants.SAMPLE_DATA_FILENAME), day.ToString(Constants.FILE_NAME_DATETIME_FORMAT));
        }

        private List<PcmSampleData> ReadDay(DateTime day)
        {
            string file = DayFile(day);
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<PcmSampleData>>(File.ReadAllText(file)) : new List<PcmSampleData>();
        }

        private void WriteDay(DateTime day, List<PcmSampleData> samples)
        {
            // Rewrites the whole day file each time.
            File.WriteAllText(DayFile(day), JsonConvert.SerializeObject(samples, Formatting.Indented));
        }
    }
}
