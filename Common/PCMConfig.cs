/*
 * Holds the power collector's settings: collection and aggregation frequencies, how many months of
 * data to retain, and a mock-data switch. PCMInfo fills these from the collector's config object
 * in the JSON configuration.
 */
namespace DateCollection.Common
{
    public class PCMConfig
    {
        private uint collectFrequency;
        private uint aggregateFrequency;
        private int retentionMonth;
        private bool mockData;

        public uint CollectFrequency
        {
            get { return this.collectFrequency; }
            set { this.collectFrequency = value; }
        }

        public uint AggregateFrequency
        {
            get { return this.aggregateFrequency; }
            set { this.aggregateFrequency = value; }
        }

        public int RetentionMonth
        {
            get { return this.retentionMonth; }
            set { this.retentionMonth = value; }
        }
        
        public bool MockData
        {
            get { return this.mockData; }
            set { this.mockData = value; }
        }
    }
}
