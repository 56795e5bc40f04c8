/*
 * Named notifier whose response callback is an untyped Delegate, unchecked at compile time.
 */
using System;

namespace HPAExternalAppLib.Model.ExternalConnectors.Notifiers
{
    public interface IJobResponseNotifier
    {
        string Name { get; }
        void AttachResponseNotifier(Delegate action);
    }
}
