/*
 * Decodes fixed-layout binary power samples into PcmDataElement records, stores them through the
 * repository, and switches embedded-controller sampling on and off. ParseBinaryData unpacks a
 * 12-byte block into a timestamp, power state, duration, voltage and current. InsertDataSync drops
 * samples whose time already exists, recycles and bulk-inserts the rest, then re-queries
 * everything since the last query time for upload. The started flag lives behind FileUtil, keyed
 * by the repository's client ID, rather than in this object. ExecuteECPM1WriteWMI is invoked
 * without a null check, so it must be assigned before the start or stop operations run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DateCollection.Common;
using PCM.Context.Entity;
using Newtonsoft.Json;
using PCMDataCollector.Common.Enums;

namespace PCMDataCollector
{
    public class PcmDataCollector : IDataCollector
    {
        private IPcmSampleDataRepository pcmSampleDataRepository;
        /// <summary>
        /// Caller-supplied writer that applies an ordered list of offset/value entries; its bool
        /// result decides whether start and stop report success.
        /// </summary>
        public Func<List<ECPM1Config>, bool> ExecuteECPM1WriteWMI;

        /// <summary>
        /// If a re-query returns more than this many records, InsertDataSync returns only the newly
        /// inserted elements instead.
        /// </summary>
        private const uint MAX_QUERIED_RECORDS = 290;

        /// <summary>
        /// Stamped on every parsed element and sent, minus one, in the sampling config; stays 60
        /// unless the configuration supplies a value.
        /// </summary>
        public uint ecSamplingRate = 60;
        /// <summary>
        /// Each get or set goes straight to FileUtil for this client ID and the PCM collector type,
        /// so any collector sharing the client ID sees the same status.
        /// </summary>
        public bool isStarted
        {
            get
            {
                return FileUtil.IsStarted(pcmSampleDataRepository.clientID, CollectorType.PCM);
            }
            set
            {
                if (value)
                    FileUtil.SetStartStatus(pcmSampleDataRepository.clientID, CollectorType.PCM);
                else
                    FileUtil.RemoveStartStatus(pcmSampleDataRepository.clientID, CollectorType.PCM);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PcmDataCollector"/> class.
        /// </summary>
        /// <param name="pcmSampleDataRepo">The PCM sample data repo.</param>
        public PcmDataCollector(IPcmSampleDataRepository pcmSampleDataRepo)
        {
            pcmSampleDataRepository = pcmSampleDataRepo;
            // Clears any recorded start status so a new collector begins stopped; this has to
            // follow the repository assignment because the setter reads its clientID.
            isStarted = false;
            var cfg = DataConfigManager.Instance.pcmInfo;
            if (cfg != null)
            {
                ecSamplingRate = cfg.Config.CollectFrequency;
                Logger.Instance.WriteLog(ErrorLevel.Info, Constants.EC_SAMPLING_RATE + ecSamplingRate.ToString());
            }
        }

        /// <summary>
        /// Block layout: bytes 0-3 hold the packed timestamp and power state, 4-7 the duration,
        /// 8-11 voltage then current. Any exception, such as a short block or an impossible date,
        /// is logged and the sample is skipped without touching dataElements.
        /// </summary>
        public void ParseBinaryData(byte[] contentBlock, int contentSize, DataType dataType, ref List<IDataElement> dataElements)
        {
            PcmDataElement ele = null;
            try
            {
                //access data
                byte[] metrics = new byte[4];
                byte[] durationBytes = new byte[4];
                byte[] voltageCurrent = new byte[4];
                for (int index = 0; index < 4; index++)
                {
                    metrics[index] = contentBlock[index];
                    durationBytes[index] = contentBlock[4 + index];
                    // Copying in reverse makes bytes 8-9 and 10-11 big-endian: voltage = byte8*256
                    // + byte9, current = byte10*256 + byte11.
                    voltageCurrent[3 - index] = contentBlock[8 + index];
                }

                // Get pmData metrics
                BitArray metricsBitArray = new BitArray(metrics);
                // BitArray numbers bits from the least significant bit of byte 0, so the metrics
                // word splits into seconds 0-5, minutes 6-11, hour 12-16, day 17-21, month 22-25,
                // power state 26-27 and bits 28-31. There is no year field.
                int reserved = GetNumber(metricsBitArray, 28, 31);
                PowerState powerState = (PowerState)GetNumber(metricsBitArray, 26, 27);  // 00:Timer events, 01: resume, 10: workload/connect, 11: suspend
                int tMonth = GetNumber(metricsBitArray, 22, 25);
                int tDay = GetNumber(metricsBitArray, 17, 21);
                int tHour = GetNumber(metricsBitArray, 12, 16);
                int tMinute = GetNumber(metricsBitArray, 6, 11);
                int tSecond = GetNumber(metricsBitArray, 0, 5);

                IDateTimeProvider dateTimeProvider = new DateTimeProvider();
                // The year is inferred from today's date because the block does not carry one.
                int tYear = ResolveYear(dateTimeProvider, tMonth, tDay);

                // A month or day of 0, or a day past the month's end, makes this constructor
                // throw; the catch below then drops the sample.
                DateTime dataTime = new DateTime(tYear, tMonth, tDay, tHour, tMinute, tSecond, DateTimeKind.Unspecified);

                // Get Duration
                BitArray durationArray = new BitArray(durationBytes);
                long duration = GetNumber(durationArray, 0, 31);

                // Get p4 metrics
                BitArray voltageCurrentArray = new BitArray(voltageCurrent);
                int voltage = GetNumber(voltageCurrentArray, 16, 31); //mV
                int current = GetNumber(voltageCurrentArray, 0, 15);  //mA 
                double busScale = Math.Round((1 * 0.001), 3, MidpointRounding.AwayFromZero);
                double currentScale = Math.Round((1 * 0.001), 3, MidpointRounding.AwayFromZero);
                // Converts mV to V and mA to A, then power = volts × amps. Example: voltage 12000
                // and current 1500 give Bus 12.0, Current 1.5, Power 18.0.
                double bus = Math.Round((busScale * voltage), 3, MidpointRounding.AwayFromZero);
                double currents = Math.Round((currentScale * current), 3, MidpointRounding.AwayFromZero);
                double pwrs = Math.Round((bus * currents), 3, MidpointRounding.AwayFromZero);
                // BaseUtcOffset ignores daylight saving, and only whole hours are kept, so a +5:30
                // zone stores 5.
                var ts = TimeZoneInfo.Local.BaseUtcOffset;
                ele = new PcmDataElement()
                {
                    SchemaVersion = PCMDataConstants.schemaVersion,
                    TelemetryType = dataType.ToString(),
                    PowerState = powerState.ToString(),
                    Bus = bus,
                    Current = currents,
                    Power = pwrs,
                    Duration = duration,
                    SampleTime = dataTime,
                    TimeZone = ts.Hours,
                    CollectFrequency = ecSamplingRate
                };
                dataElements.Add(ele);
            }
            catch (Exception e)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_PARSE_BINARY + e.Message);
            }
        }

        /// <summary>
        /// Returns the records to upload, an empty list when nothing new was inserted, or null when
        /// any repository step throws.
        /// </summary>
        public List<IDataElement> InsertDataSync(IEnumerable<IDataElement> dataElements)
        {
            List<IDataElement> returnElements = new List<IDataElement>();
            List<IDataElement> queryElements = new List<IDataElement>();
            List<PcmSampleData> newSampleDataList = new List<PcmSampleData>();
            // Every element must be a PcmDataElement; this cast runs before the try block, so a
            // wrong type reaches the caller instead of being logged.
            var timeList = dataElements.Select(sampleTime => ((PcmDataElement)sampleTime).SampleTime).ToList();
            try
            {
                // Check if the record already exists in the database
                var existingRecords = pcmSampleDataRepository.FindExistingRecords(timeList);

                // Update existing record
                pcmSampleDataRepository.UpdateExistingRecords(timeList);

                // One collect time is shared by the whole batch.
                DateTime utcTimeInsertRecord = DateTime.UtcNow;
                utcTimeInsertRecord = utcTimeInsertRecord.ToUniversalTime();
                foreach (PcmDataElement pcmSampleT in dataElements)
                {
                    // Insert a new data
                    var sampleT = new PcmSampleData
                    {
                        SchemaVersion = pcmSampleT.SchemaVersion,
                        SampleTime = pcmSampleT.SampleTime,
                        PowerState = pcmSampleT.PowerState,
                        Bus = pcmSampleT.Bus,
                        Current = pcmSampleT.Current,
                        Power = pcmSampleT.Power,
                        ChipTypeId = (int)Enum.Parse(typeof(DataType), pcmSampleT.TelemetryType),
                        CollectTime = utcTimeInsertRecord,
                        TimeZone = pcmSampleT.TimeZone,
                        CollectFrequency = pcmSampleT.CollectFrequency,
                        Duration = pcmSampleT.Duration
                    };
                    // Samples whose time is already stored are neither inserted nor returned; a
                    // null result from FindExistingRecords means every sample counts as new.
                    if (existingRecords == null || !existingRecords.Contains(sampleT.SampleTime)) // No conflict, add to the returned elements of inserted record
                    {
                        returnElements.Add(pcmSampleT);
                        newSampleDataList.Add(sampleT);
                    }
                }

                if (newSampleDataList.Count > 0)
                {
                    // The newest sample time sets the recycling point, and recycling runs before
                    // the insert.
                    var latestSampleTime = newSampleDataList.OrderByDescending(a =>a.SampleTime).Select(d => d.SampleTime).FirstOrDefault();
                    pcmSampleDataRepository.RecyclePcmSampleData(latestSampleTime);// capacity control
                    pcmSampleDataRepository.BulkInsertPcmSampleData(newSampleDataList);
                    // Taking the first and last entries assumes the input arrives sorted ascending
                    // by SampleTime.
                    var minNewLocalTime = newSampleDataList[0].SampleTime;
                    var maxNewLocalTime = newSampleDataList[newSampleDataList.Count - 1].SampleTime;

                    // ReQuery *new* extra records for next upload later
                    // Query for records since the last criteria or within a certain hour.
                    var lastQuery = pcmSampleDataRepository.GetLastQueryTime();

                    if (lastQuery != null)
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Info, Constants.LAST_QUERY_TIME + lastQuery.ToString() + Constants.LOCAL_TIME + minNewLocalTime.ToString() + Constants.LAST_LOCAL_TIME + maxNewLocalTime.ToString());
                    }
                    else
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Info, Constants.LAST_QUERY_TIME + minNewLocalTime.ToString() + Constants.LAST_LOCAL_TIME + maxNewLocalTime.ToString());
                    }

                    // Widens the query back to just after the previous query so records stored
                    // since then are also picked up. Example: last query 10:00:00 and earliest new
                    // sample 10:05:00 give a range starting at 10:00:01.
                    if (lastQuery != null && lastQuery < minNewLocalTime)
                    {
                        minNewLocalTime = (DateTime)lastQuery;
                        minNewLocalTime = minNewLocalTime.AddSeconds(1);//Ignore minutes conflicts
                    }
                    Logger.Instance.WriteLog(ErrorLevel.Info, Constants.QUERY_TIME + minNewLocalTime.ToString() + Constants.TO + maxNewLocalTime.ToString());
                    List<PCMDataClass> modelDataList = pcmSampleDataRepository.QueryTimeRangePcmSampleData(minNewLocalTime, maxNewLocalTime);
                    // Update records for next upload time
                    pcmSampleDataRepository.SetLastQueryTime(maxNewLocalTime);
                    queryElements = modelDataList.Select(sample => new PcmDataElement
                    {
                        SchemaVersion = sample.SchemaVersion,
                        SampleTime = sample.SampleTime,
                        TimeZone = sample.TimeZone,
                        PowerState = sample.PowerState,
                        Bus = sample.Bus,
                        Current = sample.Current,
                        Power = sample.Power,
                        Duration= sample.Duration,
                        TelemetryType = sample.TelemetryType,
                        CollectFrequency = sample.CollectFrequency,
                    }).Cast<IDataElement>().ToList();

                    Logger.Instance.WriteLog(ErrorLevel.Info, Constants.QUERY_TIME_LIST + queryElements.Count.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_INSERT + ex.Message);
                return null;
            }
            // Example: 300 queried records exceed 290, so only this batch's new elements are
            // returned; 100 queried records are all returned.
            if (queryElements.Count > MAX_QUERIED_RECORDS)
                return returnElements;
            else
                return queryElements;
        }

        /// <summary>
        /// Reads bits start..end inclusive as an unsigned number with bit start as the least
        /// significant. Example: in the range 26-27, only bit 27 set gives 2.
        /// </summary>
        private int GetNumber(BitArray bitArray, int start, int end)
        {
            int number = 0;
            for (int i = start; i <= end; i++)
            {
                if (bitArray[i])
                {
                    number = number + Convert.ToInt32(Math.Pow(2, i - start)); //bit set to 1
                }
            }
            return number;
        }

        /// <summary>
        /// Takes the current year and steps back one year when the month or the day is later than
        /// today's and that date would be more than two days ahead. Example: today 1 January,
        /// sample 31 December gives a date 364 days ahead, so the previous year is used; a sample
        /// up to two days ahead keeps the current year.
        /// </summary>
        internal int ResolveYear(IDateTimeProvider dateTimeProvider, int mon, int day)
        {
            var dateNow = dateTimeProvider.Now;
            int year = dateNow.Year;
            if (dateNow.Month < mon
             || dateNow.Day < day)
            {
                if ((new DateTime(year, mon, day) - dateNow).Days > 2)
                    year--;
            }
            return year;
        }

        /// <summary>
        /// Change the settings to the EC AOAC.
        /// </summary>
        /// <returns>If the operation success, return true.
        /// Otherwise, return false.</returns>
        public bool ExecuteECStartOperation()
        {
            Logger.Instance.WriteLog(ErrorLevel.Info, Constants.VDD_SAMPLING);

            // The sampling-rate entries go first and the start entries second. GetSamplingConfig
            // writes the rate minus one, so 60 becomes 59 and 0 stays 0.
            var retStart = this.ExecuteECPM1WriteWMI(PCMConfig.GetSamplingConfig(ecSamplingRate));
            if (!retStart)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.STOP_SAMPLING);
                return retStart;
            }

            Logger.Instance.WriteLog(ErrorLevel.Info, Constants.START_TASK);

            var ret = this.ExecuteECPM1WriteWMI(PCMConfig.GetStartConfig());
            if (!ret)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.START_TASK_FAILED);
                return ret;
            }
            // Marked started only after both writes succeed; either failure returns false and
            // leaves the status unchanged.
            isStarted = true;
            return true;
        }

        /// <summary>
        /// Change the settings to the EC AOAC off.
        /// </summary>
        /// <returns>If the operation success, return true.
        /// Otherwise, return false.</returns>
        public bool ExecuteECStopOperation()
        {
            // Status is cleared before the write, so it reads stopped even if the stop write
            // fails.
            isStarted = false;
            Logger.Instance.WriteLog(ErrorLevel.Info, Constants.STOP_TASK);
            return this.ExecuteECPM1WriteWMI(PCMConfig.GetStopConfig());
        }
    }
}
