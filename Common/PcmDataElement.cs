/*
 * Holds one power-telemetry sample: schema version, sample time, time zone, power state, bus,
 * current and power readings, duration, telemetry type and collection frequency. It takes part in
 * a visitor scheme: Accept hands the element to an IBulkDataVisitor, which then works with the
 * concrete type through VisitDataElement. DisplayCurrentContent turns the sample into one readable
 * line.
 */
using System;

namespace DateCollection.Common
{
    public class PcmDataElement : IDataElement
    {
        private string schemaVersion;
        private DateTime sampleTime;
        private int timeZone;
        private string powerState;
        private double bus;
        private double current;
        private double power;
        private long duration;
        private string telemetryType;
        private uint collectFrequency;

        public string SchemaVersion
        {
            get { return this.schemaVersion; }
            set { this.schemaVersion = value; }
        }

        public DateTime SampleTime
        {
            get { return this.sampleTime; }
            set { this.sampleTime = value; }
        }

        public int TimeZone
        {
            get { return this.timeZone; }
            set { this.timeZone = value; }
        }

        public string PowerState
        {
            get { return this.powerState; }
            set { this.powerState = value; }
        }

        public double Bus
        {
            get { return this.bus; }
            set { this.bus = value; }
        }

        public double Current
        {
            get { return this.current; }
            set { this.current = value; }
        }

        public double Power
        {
            get { return this.power; }
            set { this.power = value; }
        }

        public long Duration
        {
            get { return this.duration; }
            set { this.duration = value; }
        }

        public string TelemetryType
        {
            get { return this.telemetryType; }
            set { this.telemetryType = value; }
        }

        public uint CollectFrequency
        {
            get { return this.collectFrequency; }
            set { this.collectFrequency = value; }
        }

        public void Accept(IBulkDataVisitor visitor)
        {
            // Double dispatch: the overload of VisitDataElement is chosen by this element's
            // concrete type, so each visitor can handle power samples separately from other
            // IDataElement types.
            visitor.VisitDataElement(this);
        }

        public string DisplayCurrentContent()
        {
            // The text starts with a newline. Numeric and time fields go through format strings
            // from Constants, while text fields are appended with a label and COMMA. Changing the
            // layout therefore means editing the constants rather than this method.
            return Constants.NEW_LINE +
                            Constants.SCHEMA_VERSION_DISPLAY + this.SchemaVersion + Constants.COMMA +
                            string.Format(Constants.SAMPLE_TIME_DISPLAY, SampleTime) +
                            string.Format(Constants.TIME_ZONE_DISPLAY, TimeZone) +
                            Constants.POWER_STATE_DISPLAY + this.PowerState + Constants.COMMA +
                            string.Format(Constants.BUS_DISPLAY, this.Bus) +
                            string.Format(Constants.CURRENT_DISPLAY, this.Current) +
                            string.Format(Constants.POWER_DISPLAY, this.Power) +
                            string.Format(Constants.DURATION_DISPLAY, this.Duration) +
                            Constants.TELEMETRY_TYPE + this.TelemetryType + Constants.COMMA +
                            string.Format(Constants.COLLECTFREQUENCY_DISPLAY, this.CollectFrequency);
        }
    }
}
