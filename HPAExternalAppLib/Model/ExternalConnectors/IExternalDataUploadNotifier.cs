/*
 * Named component taking an upload callback as an untyped, compile-time-unchecked Delegate.
 */
using System;

namespace HPAExternalAppLib.Model.ExternalConnectors
{
    public interface IExternalDataUploadNotifier
    {
        string Name { get; }

        void AttachOnUploadNotifier(Delegate action);
    }
}
