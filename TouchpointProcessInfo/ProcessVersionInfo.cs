using System;

namespace TouchpointProcessInfo
{
    /// <summary>
    /// Version information of a process image, as kept in the cache file
    /// </summary>
    public class ProcessVersionInfo
    {
        /// <summary>
        /// The cache lookup compares this name ignoring case. Add compares its lower-case form with
        /// the configured names.
        /// </summary>
        public string ProcessName { get; set; }

        public string FileName { get; set; }

        public string ProductName { get; set; }

        public string FileDescription { get; set; }

        /// <summary>
        /// When the entry was put into the cache
        /// </summary>
        public DateTime CacheTime { get; set; }
    }
}
