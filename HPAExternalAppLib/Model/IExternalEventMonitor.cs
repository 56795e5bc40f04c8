using System;

namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// An external application can be designed using this interface
    /// If an external event triggers the application using 'Notify' return IOutputData will be notified 
    /// This is an eventdriven model
    /// </summary>
    public interface IExternalEventMonitor : IExternalConnector, IDisposable
    {
        /// <summary>
        /// Whenever the External App is going to notify a data it uses this event
        /// Event Driven Model
        /// </summary>
        event EventHandler<IOutputData> NotifyEvent;

        /// <summary>
        /// Call once at the start of External App Process
        /// </summary>
        /// <param name="inputData">This contains all the required inputs for the external app</param>
        /// <returns></returns>
        bool OnStart(IInputData inputData);

        /// <summary>
        /// Call once at the end of External App Process
        /// </summary>
        /// <returns></returns>
        bool Stop();
    }
}
