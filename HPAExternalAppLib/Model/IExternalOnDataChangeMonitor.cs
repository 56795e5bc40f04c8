/*
 * Monitor with start, stop and JSON configuration hooks; its delegate type passes the monitor and
 * the string ID of the data class that changed.
 */
using Newtonsoft.Json.Linq;

namespace HPAExternalAppLib.Model
{
    public delegate void OnDataChangeMonitorEventHandler(IExternalOnDataChangeMonitor sender, string dataClassId);

    public interface IExternalOnDataChangeMonitor
    {
        string Name { get; }

        bool OnStart();

        bool OnStop();

        void SetConfig(JObject value);
    }
}
