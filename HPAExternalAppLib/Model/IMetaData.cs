using System.Collections.Generic;

namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// MetaData container to hold metadata of external data
    /// </summary>
    public interface IMetaData
    {
        /// <summary>
        /// A list, so one metadata object can name several data classes.
        /// </summary>
        List<string> DataClassID { get; set; }

    }
}
