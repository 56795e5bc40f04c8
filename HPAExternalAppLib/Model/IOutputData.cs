namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// Output of the External App Output container
    /// </summary>
    public interface IOutputData: IDataObject
    {        
        /// <summary>
        /// Metadata is kept apart from JsonData, which holds the payload itself.
        /// </summary>
        IOutputMetaData OutputMetadata { get; set; }

        /// <summary>
        /// Collected data in JSON format
        /// </summary>
        string JsonData { get; set; }
    }
}
