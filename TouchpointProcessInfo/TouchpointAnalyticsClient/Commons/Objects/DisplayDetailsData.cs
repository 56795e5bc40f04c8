using System;
using System.Xml.Serialization;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Each property is written under a short element name (d1 to d34), so property names never
    /// reach the XML. Renaming a property is harmless. Changing an element name leaves that value
    /// at its default when earlier files are read.
    /// </summary>
    public class DisplayDetailsData
    {
        /// <summary>
        /// XmlSerializer leaves a null string out of the XML. On reading, a missing element keeps
        /// the property's default (null, 0, false or DateTime.MinValue).
        /// </summary>
        [XmlElement("d1")]
        public String Detected { get; set; }
        [XmlElement("d2")]
        public DateTime DateTime { get; set; }
        [XmlElement("d3")]
        public String Uid { get; set; }
        [XmlElement("d4")]
        public String SerialNumber { get; set; }
        [XmlElement("d5")]
        public String ModelName { get; set; }
        [XmlElement("d6")]
        public String MonitorType { get; set; }
        [XmlElement("d7")]
        public String CapabilityString { get; set; }
        [XmlElement("d8")]
        public String Manufacturer { get; set; }
        [XmlElement("d9")]
        public int YearOfManufacture { get; set; }
        [XmlElement("d10")]
        public String DeviceName { get; set; }
        [XmlElement("d11")]
        public String UserFriendlyName { get; set; }
        [XmlElement("d12")]
        public String EdidBlock { get; set; }
        [XmlElement("d13")]
        public bool ActiveStatus { get; set; }
        [XmlElement("d14")]
        public String MonitorConnectionState { get; set; }
        [XmlElement("d15")]
        public int DisplayOrientation { get; set; }
        [XmlElement("d16")]
        public int WidthMM { get; set; }
        [XmlElement("d17")]
        public int HeightMM { get; set; }
        [XmlElement("d18")]
        public String AspectRatio { get; set; }
        [XmlElement("d19")]
        public double ScreenSize { get; set; }
        [XmlElement("d20")]
        public bool PowerManagement { get; set; }
        [XmlElement("d21")]
        public bool IsLegacy { get; set; }
        [XmlElement("d22")]
        public bool IsDdcWorking { get; set; }
        [XmlElement("d23")]
        public String CurrrentResolution { get; set; }
        [XmlElement("d24")]
        public int RefreshRate { get; set; }
        [XmlElement("d25")]
        public String MaximumResolution { get; set; }
        [XmlElement("d26")]
        public int MaximumFrequency { get; set; }
        [XmlElement("d27")]
        public int Brightness { get; set; }
        [XmlElement("d28")]
        public String InputSource { get; set; }
        [XmlElement("d29")]
        public int BacklightHours { get; set; }
        [XmlElement("d30")]
        public String ColorGamut { get; set; }
        [XmlElement("d31")]
        public String ColorPreset { get; set; }
        [XmlElement("d32")]
        public String ViewingModes { get; set; }
        [XmlElement("d33")]
        public String NonLegacyViewingModes { get; set; }
        [XmlElement("d34")]
        public String PowerUsage { get; set; }
    }
}
