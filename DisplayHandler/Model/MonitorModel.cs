namespace IXVEVO.Displays.DisplayHandler.Model
{
    using System;
    using System.Collections.Generic;
    using Enumerator;

    /// <summary>
    ///     A class which holds the details of one monitor.
    /// </summary>
    public class MonitorModel
    {
        /// <summary>Gets or sets the display uid (UIDnnnn of the device id).</summary>
        public string Uid { get; set; }

        /// <summary>Gets or sets the device name (\\.\DISPLAYn\Monitorn).</summary>
        public string DeviceName { get; set; }

        /// <summary>Gets or sets the user friendly name.</summary>
        public string UserFriendlyName { get; set; }

        /// <summary>Gets or sets the physical monitor handle.</summary>
        public IntPtr MonitorHandle { get; set; }

        /// <summary>Gets or sets the raw EDID block.</summary>
        public byte[] EdidBlock { get; set; }

        /// <summary>Gets or sets whether the monitor is active.</summary>
        public bool ActiveStatus { get; set; }

        /// <summary>Gets or sets the serial number.</summary>
        public string SerialNumber { get; set; }

        /// <summary>Gets or sets the model name.</summary>
        public string ModelName { get; set; }

        /// <summary>Gets or sets the manufacturer id (EDID PNP id).</summary>
        public string Manufacturer { get; set; }

        /// <summary>Gets or sets the year of manufacture.</summary>
        public int YearOfManufacture { get; set; }

        /// <summary>Gets or sets the width in mm.</summary>
        public int WidthMM { get; set; }

        /// <summary>Gets or sets the height in mm.</summary>
        public int HeightMM { get; set; }

        /// <summary>Gets or sets the aspect ratio (e.g. 16:9).</summary>
        public string AspectRatio { get; set; }

        /// <summary>Gets or sets the diagonal in inches.</summary>
        public double ScreenSize { get; set; }

        /// <summary>Gets or sets the MCCS capability string.</summary>
        public string CapabilityString { get; set; }

        /// <summary>Gets or sets whether the monitor supports the power mode (VCP D6).</summary>
        public bool PowerManagement { get; set; }

        /// <summary>Gets or sets whether the monitor takes the legacy VCP codes.</summary>
        public bool IsLegacy { get; set; }

        /// <summary>Gets or sets whether DDC/CI is working.</summary>
        public bool IsDdcWorking { get; set; }

        /// <summary>Gets or sets the monitor type.</summary>
        public MonitorConnectionType MonitorType { get; set; }

        /// <summary>Gets or sets the connection state.</summary>
        public MonitorState MonitorConnectionState { get; set; }

        /// <summary>Gets or sets the current resolution.</summary>
        public string CurrrentResolution { get; set; }

        /// <summary>Gets or sets the current frequency.</summary>
        public int CurrentFrequency { get; set; }

        /// <summary>Gets or sets the orientation.</summary>
        public DisplayOrientation DisplayOrientation { get; set; }

        /// <summary>Gets or sets the maximum resolution.</summary>
        public string MaximumResolution { get; set; }

        /// <summary>Gets or sets the maximum frequency.</summary>
        public int MaximumFrequency { get; set; }

        /// <summary>Gets or sets the values read through the VCP codes.</summary>
        public Dictionary<CommandID, object> AdditionalValues { get; set; }
    }
}
