using DataCollectionManager;
using DateCollection.Common;
using HPAExternalAppLib.Model;
using HPAExternalAppLib.Model.ExternalConnectors;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Text;

namespace TelemetryTAWrapper
{
    /// <summary>
    /// Writes DateTime values in a fixed format with the invariant culture, so the output does not
    /// depend on regional settings.
    /// </summary>
    public class DateTimeConverter : IsoDateTimeConverter
    {
        public DateTimeConverter()
        {
            DateTimeFormat = DefaultDateTimeFormat;
            Culture = System.Globalization.CultureInfo.InvariantCulture;
        }
        public DateTimeConverter(string dateFormat)
        {
            DateTimeFormat = dateFormat;
            Culture = System.Globalization.CultureInfo.InvariantCulture;
        }

        private static string DefaultDateTimeFormat = StringTable.GetString0();
    }

    /// <summary>
    /// Upload record for one PCM sample. The JSON keys are the short names below, so changing a key
    /// changes the output and renaming a property does not.
    /// </summary>
    [HPAExternalAppLib.Model.DataClassKey("7000.1")]
    public class TAPCMACDataClass
    {
        [JsonProperty("V")]
        public string ClassVersion => StringTable.GetString1();
        [JsonProperty("DT")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime DateTime { get; set; }
        [JsonProperty("I")]
        public uint Instance { get; set; }
        /// <summary>
        /// Not serialized itself. Only its DataType number is sent, as TelemetryType.
        /// </summary>
        [JsonIgnore]
        public string? TelemetryTypeName { get; set; }
        [JsonProperty("1")]
        public int TelemetryType
        {
            get
            {
                return (int)ConvertTypeNameToDataType(TelemetryTypeName);
            }
        }

        [JsonProperty("2")]
        public string? PowerState { get; set; }
        [JsonProperty("3")]
        public double Bus { get; set; }
        [JsonProperty("4")]
        public double Current { get; set; }
        [JsonProperty("5")]
        public double Power { get; set; }
        [JsonProperty("6")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime SampleTime { get; set; }
        [JsonProperty("7")]
        public int TimeZone { get; set; }
        /// <summary>
        /// Double here while the collected duration is a long. The value converts implicitly.
        /// </summary>
        [JsonProperty("8")]
        public double Duration { get; set; }
        [JsonProperty("9")]
        public uint CollectFrequency { get; set; }
        [JsonProperty("10")]
        public uint AggregateFrequency { get; set; }
        [JsonProperty("11")]
        public uint AggregateCount { get; set; }

        /// <summary>
        /// Any unmatched or null name gives DATA_UNKNOWN.
        /// </summary>
        private DataType ConvertTypeNameToDataType(string? value)
        {
            if (value == StringTable.GetString2())
            {
                return DataType.PCM_SENSOR;
            }
            if (value == StringTable.GetString3())
            {
                return DataType.PCM_CHARGER;
            }
            if (value == StringTable.GetString4())
            {
                return DataType.DT_PCM_SENSOR;
            }
            if (value == StringTable.GetString5())
            {
                return DataType.DT_PCM_CHARGER;
            }
            return DataType.DATA_UNKNOWN;
        }
    }

    /// <summary>
    /// Starts and stops the PCM collector and forwards its records as JSON through NotifyEvent.
    /// </summary>
    public class ExternalTAWrapper : IExternalEventMonitor, IExternalConnector, IDisposable, IAcknowledge
    {
        // Application name
        public string Name { get; set; }

        public Type DataClassType
        {
            get
            {
                return typeof(TAPCMACDataClass);
            }
        }

        public event EventHandler<IOutputData> NotifyEvent;

        // --- Local Field / Property Declaration Start --- //
        private static ICollectorManager _collectorManager;

        #nullable disable
        #region Class: OutputMetaData
        public class OutputMetaData : IOutputMetaData
        {
            public HPAExternalAppLib.Model.EnumOutputDataKind OutputDataKind { get; set; }
            public HPAExternalAppLib.Model.EnumDataOutputChannel DataOutputChannel { get; set; }
            public System.Collections.Generic.List<string> DataClassID { get; set; }
        }
        #endregion

        #region Class: OutputData
        public class OutputData : IOutputData
        {
            public string JsonData { get; set; }
            public string Datetime { get; set; }
            public IOutputMetaData OutputMetadata { get; set; }
        }
        #endregion
        #nullable restore

        // --- Local Field / Property Declaration End --- //

        // --- Interface Methods & Properties Start --- //
        public ExternalTAWrapper()
        {
            Name = StringTable.GetString6();
        }


        public bool OnLoad(IInputData inputData)
        {
            // Loads only if both the application signature and the library file next to this
            // assembly pass verification.
            FileInfo extLib = new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + StringTable.GetString7());
            return SecurityUtil.VerifyApplicationSign() && SecurityUtil.VerifyExternalLib(extLib);
        }

        public bool OnExit()
        {
            return true;
        }

        public bool OnStart(IInputData inputData)
        {
            // Without a subscriber there is nowhere to send data, so start fails before anything
            // is collected.
            if (NotifyEvent == null)
            {
                Trace.WriteLine(StringTable.GetString8());
                return false;
            }

            // The manager is static and created on first use, so all instances share one.
            if (_collectorManager == null)
            {
                _collectorManager = new CollectorManager(StringTable.GetString9());
            }

            string pcmLogSource = StringTable.GetString10();
            string pcmLogDest = StringTable.GetString11();
            // Its failures are only logged and do not stop collecting from starting.
            RunPcmStartingScript(pcmLogSource, pcmLogDest);

            // start pcm collecting
            if (_collectorManager.GetSupportedCollectorTypes().Contains(CollectorType.PCM))
            {
                _collectorManager.RegisterCallback(CollectorType.PCM, CallbackPCMDataToTA);
                int ret = _collectorManager.StartCollecting();
                // Only 1 counts as success. -1 and any other value are logged as different errors
                // and return false.
                if (ret == 1)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Info, StringTable.GetString12());
                }
                else if (ret == -1)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, StringTable.GetString13());
                }
                else
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, StringTable.GetString14());
                }

                return ret == 1;
            }

            Logger.Instance.WriteLog(ErrorLevel.Info, StringTable.GetString15());
            return false;
        }

        public bool Stop()
        {
            if (_collectorManager == null)
            {
                // Stop may run without a prior start, so the manager is created here too.
                _collectorManager = new CollectorManager(StringTable.GetString9());
            }

            if (_collectorManager.GetSupportedCollectorTypes().Contains(CollectorType.PCM))
            {
                bool ret = _collectorManager.StopCollecting();
                if (ret)
                {
                    Logger.Instance.WriteLog(ErrorLevel.Info, StringTable.GetString16());
                }
                else
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, StringTable.GetString17());
                }

                return ret;
            }
            // PCM is not supported, so there is nothing to stop and false is returned.
            Logger.Instance.WriteLog(ErrorLevel.Info, StringTable.GetString15());
            return false;
        }

        public void Dispose()
        {
            _collectorManager?.Dispose();
        }

        void IAcknowledge.OnComplete(ISender sender)
        {
            Logger.Instance.WriteLog(ErrorLevel.Info, StringTable.GetString18() + sender.Name + StringTable.GetString19());
        }

        void IAcknowledge.OnError(ISender sender, Exception ex)
        {
            Logger.Instance.WriteLog(ErrorLevel.Error, StringTable.GetString18() + sender.Name + StringTable.GetString20() + ex.Message);
        }

        // --- Interface Methods & Properties End --- //

        /// <summary>
        /// Converts the pcm data to Json format and sends the data to the Threat Analysis
        /// </summary>
        /// <param name="pcmDataElements">Deserialized pcm data containing list of PcmDataElements</param>
        public void CallbackPCMDataToTA(List<IDataElement> pcmDataElements)
        {
            IOutputMetaData outputMetaData = new OutputMetaData
            {
                DataClassID = new List<string>() { StringTable.GetString21() },
                DataOutputChannel = EnumDataOutputChannel.TELEMETRY_EXTERNAL_SERVICE,
                OutputDataKind = EnumOutputDataKind.TELEMETRY_DATA
            };

            IOutputData outputData = new OutputData
            {
                Datetime = System.DateTime.Now.ToString(),
                JsonData = ConvertPcmDataToJson(pcmDataElements),
                OutputMetadata = outputMetaData
            };

            Logger.Instance.WriteLog(ErrorLevel.Debug, StringTable.GetString22() + outputData.JsonData);
            // Throws if NotifyEvent has no subscribers. OnStart checks this only at start.
            NotifyEvent.Invoke(this, outputData);
        }

        /// <summary>
        /// Converts the hierarchical pcm data into one level hierarchy (i.e. flattening the pcm data).
        /// </summary>
        /// <param name="pcmDataElements"></param>
        /// <returns>Flattened pcm data converted into Json</returns>
        private string ConvertPcmDataToJson(List<IDataElement> pcmDataElements)
        {
            List<TAPCMACDataClass> convertedPcmDataElements = new List<TAPCMACDataClass>();
            // Instance numbers restart at 1 for each batch and follow list order.
            uint instance = 1;

            foreach (var pcmDataElement in pcmDataElements)
            {
                // Every element must be a PcmDataElement, or this cast throws.
                PcmDataElement element = (PcmDataElement)pcmDataElement;
                convertedPcmDataElements.Add(new TAPCMACDataClass()
                {
                    DateTime = DateTime.Now,
                    Instance = instance++,
                    TelemetryTypeName = element.TelemetryType,
                    PowerState = element.PowerState,
                    Bus = element.Bus,
                    Current = element.Current,
                    Power = element.Power,
                    SampleTime = element.SampleTime,
                    TimeZone = element.TimeZone,
                    Duration = element.Duration,
                    CollectFrequency = element.CollectFrequency,
                    AggregateFrequency = 0,
                    AggregateCount = 0
                });
            }

            return JsonConvert.SerializeObject(convertedPcmDataElements);
        }

        /// <summary>
        /// Runs the pcm starting script
        /// </summary>
        private void RunPcmStartingScript(string pcmLogSource, string pcmLogDest)
        {
            string pcmScript = pcmLogDest + StringTable.GetString23();
            
            // If this path exists as a folder, the script is not run again.
            if (Directory.Exists(pcmScript))
            {
                return;
            }

            // Without the source folder nothing is run. The error is logged and start continues.
            if (!Directory.Exists(pcmLogSource))
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, StringTable.GetString24());
                return;
            }

            if (!Directory.Exists(pcmLogDest))
            {
                Directory.CreateDirectory(pcmLogDest);
                Logger.Instance.WriteLog(ErrorLevel.Info, StringTable.GetString25() + pcmLogDest);
            }
            
            try
            {
                using Process proc = new Process();
                proc.StartInfo.FileName = StringTable.GetString26();
                proc.StartInfo.Arguments = StringTable.GetString27() + pcmScript + StringTable.GetString28() + pcmLogSource + StringTable.GetString29();
                // Redirection requires no shell. Output is read to the end before WaitForExit, so
                // a full pipe cannot block the child.
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.Start();
                proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                Logger.Instance.WriteLog(ErrorLevel.Info, StringTable.GetString30() + pcmScript);
            }
            catch(Exception ex)
            {
                // Launch failures are only logged.
                Logger.Instance.WriteLog(ErrorLevel.Error, StringTable.GetString31() + ex.Message);
            }
        }
    }
}
