namespace IXVEVO.Displays.DisplayHandler.Model
{
    /// <summary>
    ///     The EDID block and active state of a display read through WMI.
    /// </summary>
    public class EdidInfo
    {
        /// <summary>
        /// Copied as is into MonitorModel.EdidBlock, and IsActive into ActiveStatus.
        /// </summary>
        public byte[] EdidBlockData { get; set; }

        public bool IsActive { get; set; }
    }
}
