namespace PCMDataCollector.Common.Enums
{
    /// <summary>
    /// Power State of a PCM record (2 bits)
    /// </summary>
    public enum PowerState
    {
        /// <summary>
        /// Values are the 2-bit field at bits 26-27 of a record's metrics word.
        /// </summary>
        TimerEvents = 0,        // 00
        Resume = 1,             // 01
        WorkloadConnect = 2,    // 10
        Suspend = 3,            // 11
    }
}
