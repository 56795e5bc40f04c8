/*
 * Buffers visited elements, then inserts them in one synchronous call through the collector mapped
 * to the charger data type and passes the results to that type's registered callback.
 */
using System.Collections.Generic;
using DateCollection.Common;

namespace DataCollectionManager
{
    /// <summary>
    /// We collect and accumulate data and insert the data in DB
    /// </summary>
    public class BulkDataVisitor : IBulkDataVisitor
    {
        private List<PcmDataElement> dataElements;

        public BulkDataVisitor()
        {
            dataElements = new List<PcmDataElement>();
        }
        public void VisitDataElement(PcmDataElement pcmDataElement)
        {
            dataElements.Add(pcmDataElement);
        }

        /// <summary>
        /// We insert the data in DB
        /// </summary>
        public void InsertData()
        {
            // An empty buffer skips the collector lookup, so no warning is logged.
            if (dataElements.Count > 0)
            {
                IDataCollector dataCollector = DataCollectorFactory.GetCollector(DataType.PCM_CHARGER);
                // GetCollector logs a warning and returns null when no collector is registered,
                // leaving the data uninserted.
                if (dataCollector != null)
                {
                    List<IDataElement> results = dataCollector.InsertDataSync(dataElements);
                    Logger.Instance.WriteLog(ErrorLevel.Info, Messages.INFO_INSERT_DB);
                    DataCallbackDelegate dataCallbackDelegate = DataCollectorFactory.GetDelegate(DataType.PCM_CHARGER);
                    // Without a callback the insert still stands; only the notification is
                    // skipped.
                    if (dataCallbackDelegate != null)
                    {
                        dataCallbackDelegate.Invoke(results);
                    }
                }
            }
        }
    }
}
