namespace IXVEVO.Displays.DisplayHandler.MonitorDetails
{
    using System;
    using System.Diagnostics.Tracing;
    using System.Text;
    using Log;
    using Model;

    /// <summary>
    ///     Decodes the EDID base block of a monitor.
    /// </summary>
    public class EdidParser
    {
        private const byte SerialNumberTag = 0xFF;
        private const byte ProductNameTag = 0xFC;

        private readonly ILogger logger;

        public EdidParser(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        ///     Fills manufacturer, model name, serial number, year, size, aspect ratio and diagonal from the EDID block.
        /// </summary>
        public void FillEdidData(MonitorModel monitorModel)
        {
            var edid = monitorModel.EdidBlock;
            if (edid == null || edid.Length < 128)
            {
                logger.WriteLog(EventLevel.Warning, "EdidParser::FillEdidData - No EDID block for " + monitorModel.Uid);
                return;
            }

            // Manufacturer id: three 5 bit letters in bytes 8-9 (1 = 'A')
            monitorModel.Manufacturer = new string(new[] { (char)('@' + ((edid[8] >> 2) & 0x1F)), (char)('@' + (((edid[8] & 0x03) << 3) | (edid[9] >> 5))), (char)('@' + (edid[9] & 0x1F)) });
            monitorModel.ModelName = GetDescriptorText(edid, ProductNameTag);
            monitorModel.SerialNumber = GetSerialNumber(monitorModel);
            // Byte 17 counts years from 1990, so 30 means 2020.
            monitorModel.YearOfManufacture = edid[17] + 1990;

            // Image size in mm from the preferred detailed timing, else the maximum image size in cm
            monitorModel.WidthMM = edid[66] | ((edid[68] & 0xF0) << 4);
            monitorModel.HeightMM = edid[67] | ((edid[68] & 0x0F) << 8);
            if (monitorModel.WidthMM == 0 || monitorModel.HeightMM == 0)
            {
                monitorModel.WidthMM = edid[21] * 10;
                monitorModel.HeightMM = edid[22] * 10;
            }

            // Aspect ratio of the preferred timing's active pixels
            var width = edid[56] | ((edid[58] & 0xF0) << 4);
            var height = edid[59] | ((edid[61] & 0xF0) << 4);
            // 1920 x 1080 has divisor 120, giving "16:9"; 0 only when both are 0.
            var divisor = GreatestCommonDivisor(width, height);
            monitorModel.AspectRatio = divisor == 0 ? string.Empty : $"{width / divisor}:{height / divisor}";
            // Diagonal in inches to one decimal, e.g. 527 x 296 mm gives 23.8; 0 when both sizes
            // are 0.
            monitorModel.ScreenSize = Math.Round(Math.Sqrt(monitorModel.WidthMM * monitorModel.WidthMM + monitorModel.HeightMM * monitorModel.HeightMM) / 25.4, 1);
        }

        /// <summary>
        ///     Gets the serial number descriptor of the EDID block, empty when there is none.
        /// </summary>
        public string GetSerialNumber(MonitorModel monitorModel)
        {
            return monitorModel.EdidBlock == null || monitorModel.EdidBlock.Length < 128 ? string.Empty : GetDescriptorText(monitorModel.EdidBlock, SerialNumberTag);
        }

        /// <summary>
        ///     Gets the text of the display descriptor with the given tag (four 18 byte descriptors from byte 54).
        /// </summary>
        private static string GetDescriptorText(byte[] edid, byte tag)
        {
            // Descriptors start at 54, 72, 90 and 108; one whose first two bytes are zero holds
            // text or data instead of a timing, with its tag in byte 3.
            for (var offset = 54; offset < 126; offset += 18)
            {
                if (edid[offset] == 0 && edid[offset + 1] == 0 && edid[offset + 3] == tag)
                {
                    // Text is 13 bytes from offset 5, ended by a newline and padded with spaces.
                    return Encoding.ASCII.GetString(edid, offset + 5, 13).Split('\n')[0].Trim();
                }
            }

            return string.Empty;
        }

        private static int GreatestCommonDivisor(int a, int b)
        {
            return b == 0 ? a : GreatestCommonDivisor(b, a % b);
        }
    }
}
