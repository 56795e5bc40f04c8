using System;

namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// An External app can be created using this interface
    /// This is an orchestration Pattern 
    /// As an example health data collection using a third livrary to scan drug prescription can be implemented using this interface, every X interval "Run" function will be called By using this model
    /// </summary>
    public interface IExternalMonitor : IExternalConnector, IDisposable
    {
        /// <summary>
        /// Call once at the start of the External App Process
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        bool OnStart(IInputData inputData);

        /// <summary>
        /// Call once at the time of app start
        /// </summary>
        /// <param name="outputData"></param>
        /// <returns></returns>
        bool Run(out IOutputData outputData);

        /// <summary>
        /// Call once at the app exit
        /// </summary>
        /// <returns></returns>
        bool Stop();
    }
}
