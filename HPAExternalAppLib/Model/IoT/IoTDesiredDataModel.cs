/*
 * Newtonsoft.Json mapping for an IoT desired job record; each JsonProperty attribute sets the JSON
 * key, which mixes snake_case and camelCase names.
 */
using System;
using Newtonsoft.Json;

namespace HPAExternalAppLib.Model.IoT
{
    public class IoTDesiredDataModel
    {
        [JsonProperty("job_type")]
        public string JobType { get; set; }

        [JsonProperty("service_key")]
        public string ServiceKey { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// Id and CreatedOn are both 64-bit integers.
        /// </summary>
        [JsonProperty("id")]
        public Int64 Id { get; set; }

        /// <summary>
        /// Parameters is held as a plain string, so any structure inside must be parsed separately.
        /// </summary>
        [JsonProperty("parameters")]
        public string Parameters { get; set; }

        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }
        [JsonProperty("createdOn")]
        public Int64 CreatedOn { get; set; }
    }
}
