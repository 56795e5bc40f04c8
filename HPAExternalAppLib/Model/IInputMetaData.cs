namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// Input meta data container for external app inputs
    /// </summary>
    public interface IInputMetaData : IMetaData
    {
        /// <summary>
        /// The version is a plain string; no format is enforced here.
        /// </summary>
        string HPAExternalAppLibVersion { get; set; }

        bool IsCollection { get; set; }

        EnumCollectionType CollectionType { get; set; }
    }
}
