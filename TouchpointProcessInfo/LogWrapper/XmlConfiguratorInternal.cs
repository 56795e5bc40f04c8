/*
 * Loads log4net configuration from an XML stream and returns the collection log4net reports, or
 * null if configuration threw.
 */
using log4net;
using System;
using System.IO;
using System.Collections;

namespace IXVEVO.TouchpointProcessInfo.LogWrapper
{
    /// <summary>
    /// XmlConfiguratorInternal
    /// </summary>
    public class XmlConfiguratorInternal
    {
        public static ICollection Configure(Stream configStream)
        {
            ICollection collection = null;
            try
            {
                // The stream must contain the log4net XML configuration.
                collection = log4net.Config.XmlConfigurator.Configure(configStream);
            }
            catch (Exception ex)
            {
                // Null, rather than an empty collection, marks a failed configuration; callers
                // need to tell it apart from an empty result.
                collection = null;
            }
            return collection;
        }
    }
}
