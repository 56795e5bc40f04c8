using System;

namespace PCMDataCollector
{
    /// <summary>
    /// Provides the current date and time
    /// </summary>
    public class DateTimeProvider : IDateTimeProvider
    {
        /// <summary>
        /// Gets the current date and time
        /// </summary>
        public DateTime Now 
        { 
            // Returns local time, so values can jump or repeat across daylight-saving changes.
            get { return DateTime.Now; } 
        }
    }
}
