using System;

namespace PCMDataCollector
{
    /// <summary>
    /// Provides the current date and time
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// Gets the current date and time
        /// </summary>
        DateTime Now { get; }
    }
}
