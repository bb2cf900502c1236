/*
 * Calls a remote patient service over HTTP on behalf of callers of IPatientCompactDataService,
 * using the HttpClient and Serializer inherited from ClientBase. Each method builds a relative URL
 * from ServiceName plus an action segment and puts paging, key or option values in the query
 * string. Filtered calls serialize the IQueryList into the body of a POST. The response is read in
 * full, then handed to GetContentResultAsync to be deserialized into the type the method returns.
 * No state is kept between calls apart from the fixed service name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.PatientManagement.Client
{
    /// <summary>
    /// Patient Data Service for managing patient data, such as patients, addresses, notes, etc...
    /// </summary>
    public class PatientCompactDataServiceClient : ClientBase, IPatientCompactDataService
    {
        /// <summary>
        /// Holds no setup of its own; the configuration and logger go to ClientBase, and the
        /// methods below use its HttpClient and Serializer.
        /// </summary>
        public PatientCompactDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService) : base(configuration, loggerService)
        {
        }

        /// <summary>
        /// Used as the first path segment of every request URL, so each call targets
        /// PatientCompactDataService/&lt;action&gt;, resolved as a relative URI against the
        /// HttpClient's base address.
        /// </summary>
        private readonly string _serviceName = "PatientCompactDataService";
        public override string ServiceName => _serviceName;

        public async Task<IEnumerable<PatientCompactDto>> GetPatientsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken)
        {
            // Both bounds are checked before any request is built; a pageSize of zero is allowed
            // and asks the service for every matching patient from fromIndex on.
            Assertion.IsTrue(fromIndex >= 0, "The fromIndex must not be negative.");
            Assertion.IsTrue(pageSize >= 0, "The pageSize must not be negative.");

            var queryParams = new Dictionary<string, string>
            {
                ["fromIndex"] = fromIndex.ToString(),
                ["pageSize"] = pageSize.ToString(),
            };
            
            // AddQueryString URL-encodes the pairs and appends them, so fromIndex 20 and pageSize
            // 10 give PatientCompactDataService/Patients?fromIndex=20&pageSize=10.
            var requestString = QueryHelpers.AddQueryString($"{ServiceName}/Patients", queryParams);
            // POST is used even though nothing is changed here, because the IQueryList filter
            // travels as the serialized request body rather than in the URL.
            using var request = new HttpRequestMessage(HttpMethod.Post, requestString);
            request.Content = Serializer.SerializeToStreamContent(query);

            // ResponseContentRead makes SendAsync complete only after the whole body is buffered.
            // The parse below is awaited inside the method so that request and response, both
            // disposed when the method returns, stay alive until deserialization ends.
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // Parse to work with strongly typed objects
            return await response.GetContentResultAsync<List<PatientCompactDto>>(Serializer).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same paging checks and query-string layout as GetPatientsAsync, but posts to
        /// PatientGuids and reads the body as a list of Guid instead of full DTOs.
        /// </summary>
        public async Task<IEnumerable<Guid>> GetPatientGuidsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken = default)
        {
            Assertion.IsTrue(fromIndex >= 0, "The fromIndex must not be negative.");
            Assertion.IsTrue(pageSize >= 0, "The pageSize must not be negative.");

            var queryParams = new Dictionary<string, string>
            {
                ["fromIndex"] = fromIndex.ToString(),
                ["pageSize"] = pageSize.ToString(),
            };

            var requestString = QueryHelpers.AddQueryString($"{ServiceName}/PatientGuids", queryParams);
            using var request = new HttpRequestMessage(HttpMethod.Post, requestString);
            request.Content = Serializer.SerializeToStreamContent(query);

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // Parse to work with strongly typed objects
            return await response.GetContentResultAsync<List<Guid>>(Serializer).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends no paging values, so only the filter in the body goes to the service, and the body
        /// is read back as a single int.
        /// </summary>
        public async Task<int> GetPatientCountAsync(IQueryList query, CancellationToken cancellationToken)
        {
            var requestString = $"{ServiceName}/PatientCount";
            using var request = new HttpRequestMessage(HttpMethod.Post, requestString);
            request.Content = Serializer.SerializeToStreamContent(query);

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // Returns the patient count as int in the body.
            return await response.GetContentResultAsync<int>(Serializer).ConfigureAwait(false);
        }

        public async Task<int> GetIndexOfPatientAsync(Guid patientGuid, IQueryList query, CancellationToken cancellationToken)
        {
            // The Guid is written in its default hyphenated 36-character form, and the same filter
            // is posted in the body as for the paged calls.
            var requestString = QueryHelpers.AddQueryString($"{ServiceName}/IndexOfPatient", "patientGuid", patientGuid.ToString());
            using var request = new HttpRequestMessage(HttpMethod.Post, requestString);
            request.Content = Serializer.SerializeToStreamContent(query);

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // Returns the patient index as int in the body.
            return await response.GetContentResultAsync<int>(Serializer).ConfigureAwait(false);
        }

        public async Task<PatientCompactDto> TryGetPatientAsync(int patientKey, CancellationToken cancellationToken)
        {
            // No body is needed for a lookup by key, so a plain GET carries the key in the query
            // string; the result is whatever GetContentResultAsync produces for the response.
            var requestString = QueryHelpers.AddQueryString($"{ServiceName}/PatientByKey", "patientKey", patientKey.ToString());

            using var response = await HttpClient.GetAsync(requestString, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // Parse to work with strongly typed objects
            return await response.GetContentResultAsync<PatientCompactDto>(Serializer).ConfigureAwait(false);
        }

        public async Task<PatientCompactDto> TryGetPatientAsync(Guid patientGuid, CancellationToken cancellationToken)
        {
            // Same GET pattern as the lookup by key, routed to PatientByGuid with the Guid in its
            // default hyphenated form.
            var requestString = QueryHelpers.AddQueryString($"{ServiceName}/PatientByGuid", "patientGuid", patientGuid.ToString());

            using var response = await HttpClient.GetAsync(requestString, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // Parse to work with strongly typed objects
            return await response.GetContentResultAsync<PatientCompactDto>(Serializer).ConfigureAwait(false);
        }

        public async Task<PatientCompactDto> TryGetPatientAtIndexAsync(int index, IQueryList query, CancellationToken cancellationToken)
        {
            // A negative index returns null straight away and sends no request, whereas the paging
            // methods fail their assertions on negative input.
            if (index < 0)
                return null;

            var requestString = QueryHelpers.AddQueryString($"{ServiceName}/PatientAtIndex", "index", index.ToString());
            using var request = new HttpRequestMessage(HttpMethod.Post, requestString);
            request.Content = Serializer.SerializeToStreamContent(query);

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // Parse to work with strongly typed objects
            return await response.GetContentResultAsync<PatientCompactDto>(Serializer).ConfigureAwait(false);
        }

        public async Task<IEnumerable<PatientSliderData>> GetSliderDataAsync(IQueryList query, string letterGroupColumn, bool orderByDescending, CancellationToken cancellationToken)
        {
            // letterGroupColumn is passed through exactly as given, and bool.ToString yields True
            // or False, so for example orderByDescending true is sent as orderByDescending=True.
            var queryParams = new Dictionary<string, string>
            {
                ["letterGroupColumn"] = letterGroupColumn,
                ["orderByDescending"] = orderByDescending.ToString(),
            };

            var requestString = QueryHelpers.AddQueryString($"{ServiceName}/SliderData", queryParams);
            using var request = new HttpRequestMessage(HttpMethod.Post, requestString);
            // The filter goes in the body here as well, which is why this call also uses POST
            // rather than GET.
            request.Content = Serializer.SerializeToStreamContent(query);

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // Parse to work with strongly typed objects
            return await response.GetContentResultAsync<List<PatientSliderData>>(Serializer).ConfigureAwait(false);
        }
    }
}
