/*
 * Pulls the power collector's settings out of the configuration that ConfigurationManager loaded
 * and exposes them as pcmInfo. This is a lazily created singleton. pcmInfo stays null when the
 * config is missing, has no collectors array, has no power-type entry, or an entry fails to
 * convert.
 */
using System;
using Newtonsoft.Json.Linq;

namespace DateCollection.Common
{
    public class DataConfigManager
    {
        private static DataConfigManager inst;
        private ConfigurationManager configMgr;

        public PCMInfo pcmInfo;

        private DataConfigManager()
        {
            configMgr = ConfigurationManager.Instance;
            try
            {
                JObject json = configMgr.config;
                if(json != null && json.ContainsKey(Constants.COLLECTORS))
                {
                    JArray collectors = (JArray)json[Constants.COLLECTORS];
                    // Each collector whose type equals POWER_COLLECTOR_TYPE overwrites pcmInfo, so
                    // with duplicates the last one wins.
                    foreach(JObject collector in collectors)
                    {
                        if((string)collector[Constants.COLLECTOR_TYPE] == Constants.POWER_COLLECTOR_TYPE)
                        {
                            this.pcmInfo = new PCMInfo(collector);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches a PCMInfo constructor that throws on missing config fields. In
                // that case pcmInfo keeps its earlier value.
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_GET_CONFIG + ex.Message);
            }
        }

        public static DataConfigManager Instance
        {
            get
            {
                if(inst == null)
                {
                    inst = new DataConfigManager();
                }

                return inst;
            }
        }


    }
}
