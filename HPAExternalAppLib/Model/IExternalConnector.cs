using System;

namespace HPAExternalAppLib.Model
{
    /// <summary>
    /// Every connector is IDisposable, so Dispose exists alongside OnExit and separate from it.
    /// </summary>
    public interface IExternalConnector : IDisposable
    {
        string Name { get; set; }

        /// <summary>
        /// Data class type which in the data connector accepts
        /// </summary>
        /// <example>Type classType = typeof(IECPLifeDataManger) or typeof(ECPLifeUserDataModel)</example>
        Type DataClassType { get; }

        bool OnLoad(IInputData inputData);

        bool OnExit();
    }
}
