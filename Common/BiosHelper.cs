/*
 * Reports whether the WMI query held in Constants.QUERY_CMD_STRING returns at least one object.
 * Any failure while querying is logged and reported as false.
 */
using System;
using System.Management;

namespace DateCollection.Common
{
    public static class BiosHelper
    {
        /// <summary>
        /// IsSmartBatterySupported
        /// </summary>
        /// <returns>is support or not</returns>
        public static bool IsSmartBatterySupported()
        {
            bool isSupport = false;
            try
            {
                using ManagementObjectSearcher mosSS = new ManagementObjectSearcher(Constants.QUERY_CMD_STRING);
                using ManagementObjectCollection queryCol = mosSS.Get();
                // Only the first object matters, so the loop disposes it, records success and
                // stops. An empty result never enters the loop and leaves false.
                foreach (ManagementObject mo in queryCol)
                {
                    mo.Dispose();
                    isSupport = true;
                    break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_QUERY + ex.Message);
            }

            return isSupport;
        }
    }
}
