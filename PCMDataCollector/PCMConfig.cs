using System.Collections.Generic;
using DateCollection.Common;

namespace PCMDataCollector
{
    /// <summary>
    /// Write sequences passed to ExecuteECPM1WriteWMI. Each entry writes its value at its offset,
    /// in list order.
    /// </summary>
    public class PCMConfig
    {
        /// <summary>
        /// Returns the configuration list for starting the sampling.
        /// </summary>
        /// <returns>List of offset/value configuration entries.</returns>
        public static List<ECPM1Config> GetStartConfig()
        {
            return new List<ECPM1Config>
            {
                new ECPM1Config{ offset = 0xA,  value = 0x0},
                new ECPM1Config{ offset = 0xB,  value = 0x1}
            };
        }


        /// <summary>
        /// Sent before the start sequence. The last entry stores frequency minus one, so 60 becomes
        /// 59. A frequency of 0 stays 0 and does not wrap to uint.MaxValue.
        /// </summary>
        public static List<ECPM1Config> GetSamplingConfig(uint frequency)
        {
            return new List<ECPM1Config>
            {
                new ECPM1Config{ offset = 0xA,  value = 0x1},
                new ECPM1Config{ offset = 0xB,  value = 0x0},
                new ECPM1Config{ offset = 0xA,  value = 0x2},
                new ECPM1Config{ offset = 0xB,  value = frequency > 0 ? frequency - 1: 0},
            };
        }

        /// <summary>
        /// Returns the configuration list for stopping the sampling.
        /// </summary>
        /// <returns>List of offset/value configuration entries.</returns>
        public static List<ECPM1Config> GetStopConfig()
        {
            return new List<ECPM1Config>
            {
                new ECPM1Config{ offset = 0xA,  value = 0x0},
                new ECPM1Config{ offset = 0xB,  value = 0x0}
            };
        }
    }
}
