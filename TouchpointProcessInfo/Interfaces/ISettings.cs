namespace TouchpointProcessInfo.Interfaces
{
    /// <summary>
    /// Settings the providers run with
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// CommandLineArgs reports true exactly when CacheFile is non-empty.
        /// </summary>
        bool IsCachingEnabled { get; }

        string CacheFile { get; }
    }
}
