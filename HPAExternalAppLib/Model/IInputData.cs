namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// External App Input Data container
    /// </summary>
    public interface IInputData : IDataObject
    {
        IInputMetaData InputMetadata { get; set; }

        /// <summary>
        /// Typed as object, so callers must cast it to the expected settings type.
        /// </summary>
        object ExternalAppSettings { get; set; }
    }
}
