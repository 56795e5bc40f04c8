namespace IXVEVO.Displays.DisplayHandler.MonitorDetails
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    ///     The WinForms screen of a display device.
    /// </summary>
    public class ScreenObject
    {
        /// <summary>
        ///     Gets or sets the screen.
        /// </summary>
        public Screen ScreenInstance { get; set; }

        /// <summary>
        ///     Gets the screen whose device name is the display name's adapter (\\.\DISPLAY1 for \\.\DISPLAY1\Monitor0, not \\.\DISPLAY10\Monitor0).
        /// </summary>
        public Screen GetMonitor(string displayName)
        {
            // A "\" is appended to both sides so that the prefix must end at an adapter boundary.
            // The comparison is ordinal, and the result is null when no screen matches.
            return Screen.AllScreens.FirstOrDefault(screen => (displayName + @"\").StartsWith(screen.DeviceName + @"\", StringComparison.Ordinal));
        }
    }
}
