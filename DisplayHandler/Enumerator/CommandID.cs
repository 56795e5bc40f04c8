namespace IXVEVO.Displays.DisplayHandler.Enumerator
{
    /// <summary>
    ///     The monitor commands that are read or written through VCP codes.
    /// </summary>
    public enum CommandID
    {
        /// <summary>
        /// Values are implicit, counting from 0 in declaration order, so inserting or reordering
        /// members renumbers them.
        /// </summary>
        Brightness,
        BacklightHours,
        InputSource,
        SelectColorPreset,
        ViewingModes,
        ColorGamut,
        NonLegacyViewingModes,
        PowerUsage,
        PowerConceptionPointer,
        PowerConceptionValue
    }
}
