/*
 * Named identity handed to IAcknowledge's OnComplete and OnError callbacks.
 */
namespace HPAExternalAppLib.Model.ExternalConnectors
{
    public interface ISender
    {
        string Name { get; }
    }
}
