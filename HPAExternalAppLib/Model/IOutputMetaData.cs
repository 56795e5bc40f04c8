namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// Output MetaData container for external data
    /// </summary>
    public interface IOutputMetaData : IMetaData
    {
        /// <summary>
        /// Kind and channel are set independently; nothing here ties them together.
        /// </summary>
        EnumOutputDataKind OutputDataKind { get; set; }

        EnumDataOutputChannel DataOutputChannel { get; set; }
    }
}
