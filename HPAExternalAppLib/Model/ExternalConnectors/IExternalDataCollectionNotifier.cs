/*
 * Named component that takes a callback as an untyped Delegate, unchecked at compile time.
 */
using System;

namespace HPAExternalAppLib.Model.ExternalConnectors
{
    public interface IExternalDataCollectionNotifier
    {
        string Name { get; }

        void AttachOnCollectionNotifier(Delegate action);
    }
}
