/*
 * Lists the connected displays, then attaches each one's monitor-control readings before returning
 * the list. Both steps use shared instances from CreatorFactory.
 */
using IXVEVO.Displays.Log;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Threading.Tasks;
using IXVEVO.Displays.DisplayHandler.Factory;
using IXVEVO.Displays.DisplayHandler.Model;
using IXVEVO.Displays.DisplayHandler.VCPCodes;

namespace IXVEVO.Displays.DisplayHandler
{
    /// <summary>
    /// Display class
    /// </summary>
    public class DisplayService
    {
        private readonly ILogger logger;

        public DisplayService()
        {
            logger = CreatorFactory.loggerInstance;
        }

        /// <summary>
        /// Asynchronous get details of display
        /// </summary>
        /// <returns></returns>
        public async Task<List<MonitorModel>> GetDisplayDetails()
        {
            List<MonitorModel> monitorDetails = await CreatorFactory.DisplayEnumeratorInstance.EnumerateDisplays();

            // Runs only after enumeration has finished, because it needs each model's
            // MonitorHandle. The models in the list are filled in place.
            CreatorFactory.vcpCodeDataHandlerInstance.FillVcpCodeData(ref monitorDetails);

            return monitorDetails;
        }
    }
}
