/*
 * Describes one collector entry from the configuration: its type, its version and, for the power
 * collector type, a PCMConfig built from the entry's config object.
 */
using Newtonsoft.Json.Linq;

namespace DateCollection.Common
{
    public class PCMInfo
    {
        private string type;
        private string version;
        private PCMConfig config;

        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        public PCMConfig Config
        {
            get { return this.config; }
            set { this.config = value; }
        }

        public PCMInfo(JObject collectorObj)
        {
            this.Type = (string)collectorObj[Constants.COLLECTOR_TYPE];
            this.Version = (string)collectorObj[Constants.COLLECTOR_VERSION];
            // Config is filled only for the power collector type and stays null for any other
            // type.
            if(this.Type == Constants.POWER_COLLECTOR_TYPE)
            {
                // Each field is read from the nested config object with an explicit cast. A
                // missing config object or field, or a value that cannot convert, throws out of
                // the constructor. DataConfigManager catches that exception.
                this.Config = new PCMConfig()
                {
                    CollectFrequency = (uint)collectorObj[Constants.COLLECTOR_CONFIG][Constants.COLLECTOR_FREQUENCY],
                    AggregateFrequency = (uint)collectorObj[Constants.COLLECTOR_CONFIG][Constants.AGGREGATE_FREQUENCY],
                    RetentionMonth = (int)collectorObj[Constants.COLLECTOR_CONFIG][Constants.RETENTION_MONTH],
                    MockData = (bool)collectorObj[Constants.COLLECTOR_CONFIG][Constants.MOCK_DATA],
                };
            }
        }




    }
}
