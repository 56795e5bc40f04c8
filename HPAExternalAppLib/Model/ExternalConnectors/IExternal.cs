using Newtonsoft.Json.Linq;

namespace HPAExternalAppLib.Model.ExternalConnectors
{
    public interface IExternal
    {
        string Name { get; }

        // Will call when new data is avalible 
        bool Process(object input);

        // Will call when app starts
        bool OnStart();

        // Will call when app Stops 
        bool OnStop();

        /// <summary>
        /// Config arrives as a Newtonsoft JObject, so implementers depend on that library.
        /// </summary>
        void SetConfig(JObject config);
    }
}
