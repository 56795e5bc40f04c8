namespace IXVEVO.Displays.DisplayHandler.Enumerator
{
    /// <summary>
    ///     The connection type of a monitor.
    /// </summary>
    public enum MonitorConnectionType
    {
        Internal,
        External
    }

    /// <summary>
    ///     The connection state of a monitor.
    /// </summary>
    public enum MonitorState
    {
        Disconnected,
        Connected
    }

    /// <summary>
    ///     The display orientation (DEVMODE dmDisplayOrientation).
    /// </summary>
    public enum DisplayOrientation
    {
        /// <summary>
        /// The values match the DEVMODE orientation constants 0 to 3, so casting in either
        /// direction keeps the angle.
        /// </summary>
        Default = 0,
        Degrees90 = 1,
        Degrees180 = 2,
        Degrees270 = 3
    }
}
