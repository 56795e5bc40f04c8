/*
 * Data classes serialized with XmlSerializer, using one- or two-character element names that keep
 * the output compact. ProcessInfo holds the shared process identity fields, and AppRunningTimeData
 * and ResourceUsageInfoData extend it. ProcessInfoList<T> wraps a list of items plus string
 * attributes under the root element "p".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    public class ProcessInfo
    {
        /// <summary>
        /// The element names define the file format; renaming one changes the XML and stops files
        /// written with the old name from being read back into this property.
        /// </summary>
        [XmlElement("a1")]
        public String MainWindowTitle { get; set; }
        [XmlElement("a2")]
        public String ProcessName { get; set; }

        [XmlElement("a3")]
        public int Id { get; set; }
        [XmlElement("a4")]
        public int ProcessType { get; set; }
    }
    public class AppRunningTimeData : ProcessInfo
    {
        [XmlElement("r1")]
        public DateTime StartTime { get; set; }

        [XmlElement("r2")]
        public String ProductName { get; set; }
        [XmlElement("r3")]
        public String Description { get; set; }
        [XmlElement("r4")]
        public String ImageName { get; set; }
        [XmlElement("r5")]
        public String ProductVersion { get; set; }
        [XmlElement("r6")]
        public int ProductType { get; set; }
        [XmlElement("r7")]
        public DateTime RecordTime { get; set; }
    }
    public class ResourceUsageInfoData : ProcessInfo
    {
        /// <summary>
        /// Set by ResourceUsageProvider only after the second sample is matched.
        /// </summary>
        [XmlElement("c1")]
        public double CPUUsage { get; set; }
        [XmlElement("c2")]
        public int BasePriority { get; set; }
        [XmlElement("c3")]
        public String ProductName { get; set; }
        [XmlElement("c4")]
        public String Description { get; set; }
        [XmlElement("c5")]
        public long MemorySize { get; set; }
        [XmlElement("c6")]
        public String ImageName { get; set; }
        [XmlElement("c7")]
        public DateTime StartTime { get; set; }
    }

    [XmlRoot("p")]
    public class ProcessInfoList<T>
    {
        /// <summary>
        /// Each item is written as a repeated "i" element directly under "p", with no wrapping list
        /// element. A null Apps or Attributes writes nothing.
        /// </summary>
        [XmlElement("i")]
        public List<T> Apps { get; set; }

        [XmlElement("s")]
        public List<string> Attributes { get; set; }
    }
}
