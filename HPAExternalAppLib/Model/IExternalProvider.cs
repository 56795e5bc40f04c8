using System;

namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// This interface can be used to create an external provider
    /// This is an External Query Model
    /// Which can provide certain data against a given input
    /// </summary>
    public interface IExternalProvider : IExternalConnector, IDisposable
    {
        /// <summary>
        /// Try pattern: the result comes back in outputData, and success in the return value.
        /// </summary>
        bool TryCollect(IInputData inputData, out IOutputData outputData);
    }
}
