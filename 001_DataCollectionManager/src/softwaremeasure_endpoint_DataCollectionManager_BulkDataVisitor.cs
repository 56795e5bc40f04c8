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
            if (dataElements.Count > 0)
            {
                IDataCollector dataCollector = DataCollectorFactory.GetCollector(DataType.SOFTWAREMEASURE_ENDPOINT_SOFTWARE);
                if (dataCollector != null)
                {
                    List<IDataElement> results = dataCollector.InsertDataSync(dataElements);
                    Logger.Instance.WriteLog(ErrorLevel.INFO, Messages.INFO_INSERT_DB);
                    DataCallbackDelegate dataCallbackDelegate = DataCollectorFactory.GetDelegate(DataType.SOFTWAREMEASURE_ENDPOINT_SOFTWARE);
                    if (dataCallbackDelegate != null)
                    {
                        dataCallbackDelegate.Invoke(results);
                    }
                }
            }
        }
    }
}
