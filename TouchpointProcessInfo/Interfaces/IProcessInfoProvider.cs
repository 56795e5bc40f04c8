namespace TouchpointProcessInfo.Interfaces
{
    /// <summary>
    /// A provider of process information: collects its data on Run and writes it on Save
    /// </summary>
    public interface IProcessInfoProvider
    {
        void AddAttribute(string key, object value);

        /// <summary>
        /// The result becomes the exit code. Main calls Save after Run, even on failure.
        /// </summary>
        int Run(ISettings settings);

        void Save(string filePath);
    }
}
