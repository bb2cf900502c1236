using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Services
{
    /// <summary>
    /// Calls the server's provisioning service at a data services root url (/ProvisioningService/{action}, JSON).
    /// A call that does not reach the service throws; the service's own failures come back as failed responses.
    /// </summary>
    public static class ProvisioningServiceProxy
    {
        /// <summary>
        /// Matches HttpClient's own 100-second default, set explicitly. A call that takes longer
        /// throws instead of returning a response.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(100);

        public static Response<ProvisioningJobDescriptor> GetServerInitialJob(string dataServicesRootUrl, GetServerProvisioningJobRequest request)
            => Post<Response<ProvisioningJobDescriptor>>(dataServicesRootUrl, "GetServerInitialJob", request);

        public static Response<ProvisioningJobDescriptor> GetClientInitialJob(string dataServicesRootUrl, GetClientProvisioningJobRequest request)
            => Post<Response<ProvisioningJobDescriptor>>(dataServicesRootUrl, "GetClientInitialJob", request);

        /// <summary>
        /// This is the only GET and it sends no body. It calls Send directly because Post would
        /// reject the null request.
        /// </summary>
        public static Response<LegacyDataDescriptor> GetLegacyData(string dataServicesRootUrl)
            => Send<Response<LegacyDataDescriptor>>(dataServicesRootUrl, "GetLegacyData", null, HttpMethod.Get);

        public static Response Delete(string dataServicesRootUrl, DeleteProvisioningJobRequest request)
            => Post<Response>(dataServicesRootUrl, "Delete", request);

        public static Response RegisterLegacyStation(string dataServicesRootUrl, RegisterLegacyStationRequest request)
            => Post<Response>(dataServicesRootUrl, "RegisterLegacyStation", request);

        public static Response SaveJob(string dataServicesRootUrl, ProvisioningJobDescriptor job)
            => Post<Response>(dataServicesRootUrl, "SaveJob", job);

        public static Response UnregisterLegacyStation(string dataServicesRootUrl, UnregisterLegacyStationRequest request)
            => Post<Response>(dataServicesRootUrl, "UnregisterLegacyStation", request);

        private static TResponse Post<TResponse>(string dataServicesRootUrl, string action, object request)
        {
            // Every POST action needs a body, so a null request is rejected before any network
            // call is made.
            if (request == null) throw new ArgumentNullException(nameof(request));
            return Send<TResponse>(dataServicesRootUrl, action, request, HttpMethod.Post);
        }

        private static TResponse Send<TResponse>(string dataServicesRootUrl, string action, object request, HttpMethod method)
        {
            var uri = ProvisioningServiceUriBuilder.BuildActionUri(dataServicesRootUrl, action);
            using (var client = new HttpClient { Timeout = Timeout })
            using (var message = new HttpRequestMessage(method, uri))
            {
                if (request != null)
                {
                    message.Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                }

                using (var answer = client.SendAsync(message).GetAwaiter().GetResult())
                {
                    // The body is read before the status check so it can be included in the
                    // exception message.
                    var body = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    // Any non-success status throws here rather than becoming a failed Response.
                    if (!answer.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException($"The provisioning service answered {(int)answer.StatusCode} to '{uri}': {body}");
                    }

                    // An empty body deserializes to null, so callers may receive null instead of a
                    // Response.
                    return JsonConvert.DeserializeObject<TResponse>(body);
                }
            }
        }
    }
}
