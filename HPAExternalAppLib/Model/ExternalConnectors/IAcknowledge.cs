/*
 * Callback pair that receives the ISender plus, on failure, the exception.
 */
using System;

namespace HPAExternalAppLib.Model.ExternalConnectors
{
    public interface IAcknowledge
    {
        void OnComplete(ISender sender);

        void OnError(ISender sender, Exception ex);
    }
}
