using System;
using System.Xml.Serialization;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Written under the short element names w1 to w3 rather than the property names, so only those
    /// names must stay stable.
    /// </summary>
    public class WinStoreAppsInstallData
    {
        [XmlElement("w1")]
        public int Index { get; set; }
        [XmlElement("w2")]
        public String ResourceString { get; set; }
        [XmlElement("w3")]
        public String DisplayName { get; set; }
    }
}
