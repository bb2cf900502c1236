using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvovik.Api.AppServices.V4.Types.Media;
using SidexisLinkSidexisClient.Client;

namespace SidexisLinkSidexisClient.Api
{
    /// <summary>
    /// The media service of the app services, version 4.
    /// </summary>
    public class MediaServiceApiV4
    {
        private readonly ApiClient _client;

        public MediaServiceApiV4(string basePath)
        {
            _client = new ApiClient(basePath);
        }

        /// <summary>
        /// All media of the patient.
        /// </summary>
        public Task<List<MediaInfo>> MediaList(Guid patientId)
        {
            return _client.GetAsync<List<MediaInfo>>(_client.BuildUri("/v4/patient/" + patientId.ToString("D") + "/media"));
        }

        /// <summary>
        /// The viewset with its viewboxes.
        /// </summary>
        public Task<ViewsetInstanceInfo> GetViewsetInfo(Guid viewsetId)
        {
            return _client.GetAsync<ViewsetInstanceInfo>(_client.BuildUri("/v4/viewset/" + viewsetId.ToString("D")));
        }
    }
}
