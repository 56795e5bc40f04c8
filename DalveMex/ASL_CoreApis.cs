namespace DalveMex
{
    /// <summary>
    /// Callback function for Events.
    /// </summary>
    public unsafe delegate uint CBOnEvent(void* pInParam, void* pOutParam);
}
