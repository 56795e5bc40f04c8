using System.Collections.Generic;
using DateCollection.Common;


namespace DataCollectionManager
{
    /// <summary>
    /// Used to register new collector
    /// </summary>
    public class DataCollectorFactory
    {
        /// <summary>
        /// Register DataCollector
        /// </summary>
        /// <param name="collectorType">CollectorType</param>
        /// <param name="dataCollector">IDataCollector</param>
        public static void RegisterCollector(CollectorType collectorType, IDataCollector dataCollector)
        {
            // The indexer assignment replaces any collector already registered for this type, so
            // registering twice never throws and the last registration wins.
            collectors[collectorType] = dataCollector;
        }
        /// <summary>
        /// Register DataCallbackDelegate
        /// </summary>
        /// <param name="dataType">DataType</param>
        /// <param name="dataCallbackDelegate">DataCallbackDelegate</param>
        public static void RegisterDelegate(DataType dataType, DataCallbackDelegate dataCallbackDelegate)
        {
            // Re-registering a data type replaces the earlier delegate instead of throwing.
            dataCallbackDelegates[dataType] = dataCallbackDelegate;
        }
        /// <summary>
        /// Get DataCollector
        /// </summary>
        /// <param name="collectorType">CollectorType</param>
        /// <returns>IDataCollector</returns>
        public static IDataCollector GetCollector(CollectorType collectorType)
        {
            // An unregistered type logs a warning and returns null rather than throwing, so
            // callers must check for null.
            if (!collectors.ContainsKey(collectorType))
            {
                Logger.Instance.WriteLog(ErrorLevel.Warning, string.Format(Messages.ERROR_COLLECTOR_NOT_AVAILABLE, collectorType));
                return null;
            }
            return collectors[collectorType];
        }
        /// <summary>
        /// Get DataCollector
        /// Identify collector type based in data type
        /// </summary>
        /// <param name="dataType">CollectorType</param>
        /// <returns>IDataCollector</returns>
        public static IDataCollector GetCollector(DataType dataType)
        {
            // Null when the data type has no mapping. The warning is then already logged and no
            // collector lookup is tried.
            CollectorType? collectorType = GetCollectorTypeByDataType(dataType);
            if (collectorType.HasValue)
            {
                return GetCollector(collectorType.Value);
            }
            return null;
        }
        /// <summary>
        /// Get collector type based on datatype
        /// </summary>
        /// <param name="dataType">DataType</param>
        /// <returns>CollectorType</returns>
        public static CollectorType? GetCollectorTypeByDataType(DataType dataType)
        {
            // Only the two PCM data types map to a collector. Every other data type logs a warning
            // and yields null.
            if (dataType == DataType.PCM_SENSOR || dataType == DataType.PCM_CHARGER)
            {
                return CollectorType.PCM;
            }
            Logger.Instance.WriteLog(ErrorLevel.Warning, string.Format(Messages.ERROR_NO_MAPPING, dataType));
            return null;
        }
        /// <summary>
        /// Get all the collectors
        /// </summary>
        /// <returns>Dictionary<CollectorType, IDataCollector></returns>
        public static Dictionary<CollectorType, IDataCollector> GetCollectors()
        {
            // This returns the static dictionary itself, not a copy, so changes made through it
            // affect every later lookup.
            return collectors;
        }
        /// <summary>
        /// Get DataCallbackDelegate
        /// </summary>
        /// <param name="dataType">DataType</param>
        /// <returns>DataCallbackDelegate</returns>
        public static DataCallbackDelegate GetDelegate(DataType dataType)
        {
            // A missing callback logs a warning and returns null rather than throwing.
            if (!dataCallbackDelegates.ContainsKey(dataType))
            {
                Logger.Instance.WriteLog(ErrorLevel.Warning, string.Format(Messages.ERROR_DELEGATE_NOT_AVAILABLE, dataType));
                return null;
            }
            return dataCallbackDelegates[dataType];
        }

        /// <summary>
        /// Static fields, so registrations are process-wide and shared by every caller of the
        /// factory.
        /// </summary>
        private static Dictionary<DataType, DataCallbackDelegate> dataCallbackDelegates = new Dictionary<DataType, DataCallbackDelegate>();
        private static Dictionary<CollectorType, IDataCollector> collectors = new Dictionary<CollectorType, IDataCollector>();
    }
}
