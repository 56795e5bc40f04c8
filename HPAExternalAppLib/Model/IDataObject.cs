/*
 * Base of IInputData and IOutputData: a timestamp kept as a string.
 */
namespace HPAExternalAppLib.Model
{
    public interface IDataObject
    {
        string Datetime { get; set; }
    }
}
