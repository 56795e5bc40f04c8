namespace IXVEVO.Displays.DisplayHandler.Model
{
    /// <summary>
    ///     One power point of a monitor: the pointer (1..5) and its consumption in watts.
    /// </summary>
    public class PowerConception
    {
        /// <summary>
        /// The value is stored as given; values outside 1..5 are not rejected.
        /// </summary>
        public int Pointer { get; set; }

        public double Consumption { get; set; }
    }
}
