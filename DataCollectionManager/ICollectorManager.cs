/*
 * Defines a disposable manager contract that starts and stops collection and passes lists of data
 * elements to callbacks registered per collector type.
 */
using DateCollection.Common;
using System.Collections.Generic;

namespace DataCollectionManager
{
    public delegate void DataCallbackDelegate(List<IDataElement> pcmDataElements);

    public interface ICollectorManager : System.IDisposable
    {
        List<CollectorType> GetSupportedCollectorTypes();
        int StartCollecting();
        bool StopCollecting();
        void RegisterCallback(CollectorType collectorType, DataCallbackDelegate callback);
    }
}
