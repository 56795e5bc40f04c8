namespace DataCollectionManager
{
    using System.Collections.Generic;

    public interface ICollectorManager
    {
        List<DateCollection.Common.CollectorType> GetSupportedCollectorTypes();
        int StartCollecting();
        bool StopCollecting();
        void RegisterCallback(DateCollection.Common.CollectorType collectorType, DataCallbackDelegate callback);
    }
}
