/*
 * Public pass-through that configures log4net from an XML stream through XmlConfiguratorInternal
 * and returns its result.
 */
using System;
using System.IO;
using System.Collections;

namespace IXVEVO.TouchpointProcessInfo.LogWrapper
{
    /// <summary>
    /// CustomXmlConfigurator
    /// </summary>
    public class CustomXmlConfigurator
    {
        public static ICollection Configure(Stream configStream)
        {
            try
            {
                return XmlConfiguratorInternal.Configure(configStream);
            }
            catch (Exception ex)
            {
                // Any exception is passed on to the caller. The internal method already turns
                // log4net failures into a null result.
                throw ex;
            }            
        }
    }
}
