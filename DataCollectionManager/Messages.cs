namespace DataCollectionManager
{
    /// <summary>
    /// Log messages of the collector factory and the bulk data visitor
    /// </summary>
    public static class Messages
    {
        public const string INFO_INSERT_DB = "Inserted the collected data";
        /// <summary>
        /// String.Format fills {0} with the collector type or data type that failed the lookup.
        /// </summary>
        public const string ERROR_COLLECTOR_NOT_AVAILABLE = "Collector {0} is not available";
        public const string ERROR_NO_MAPPING = "No collector type is mapped to data type {0}";
        public const string ERROR_DELEGATE_NOT_AVAILABLE = "No callback is registered for data type {0}";
    }
}
