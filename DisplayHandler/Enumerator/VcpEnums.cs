namespace IXVEVO.Displays.DisplayHandler.Enumerator
{
    /// <summary>
    ///     The MCCS feature type of a VCP code.
    /// </summary>
    public enum FeatureType
    {
        Continuous,
        NonContinuous
    }

    /// <summary>
    ///     The access of a VCP code.
    /// </summary>
    public enum VcpCodeType
    {
        ReadWrite,
        ReadOnly
    }

    /// <summary>
    ///     The VCP control codes.
    /// </summary>
    public enum VcpControlCode : byte
    {
        /// <summary>
        /// DisplayEnumerator reads this code as a DDC/CI probe: a successful brightness read marks
        /// DDC as working.
        /// </summary>
        BrightnessControl = 0x10
    }
}
