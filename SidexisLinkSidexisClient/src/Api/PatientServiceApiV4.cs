using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvovik.Api.AppServices.V4.Types.Patient;
using SidexisLinkSidexisClient.Client;

namespace SidexisLinkSidexisClient.Api
{
    /// <summary>
    /// Search parameters of the patient list; a null parameter is not sent.
    /// </summary>
    public class PatientListParams
    {
        public string PageSize { get; set; }
        public string PageIndex { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DateOfBirth { get; set; }
        public string DateOfLastMedia { get; set; }
        public string CardId { get; set; }
        public string OrderBy { get; set; }
        public string OrderDirection { get; set; }

        /// <summary>
        /// "strict" or "lax".
        /// </summary>
        public string SearchMode { get; set; }
    }

    /// <summary>
    /// The patient service of the app services, version 4.
    /// </summary>
    public class PatientServiceApiV4
    {
        private readonly ApiClient _client;

        public PatientServiceApiV4(string basePath)
        {
            // One client per instance, reused for every call.
            _client = new ApiClient(basePath);
        }

        /// <summary>
        /// One page of the patients matching the parameters.
        /// </summary>
        public Task<PatientList> PatientList(PatientListParams parameters)
        {
            // Rejected before any request is built.
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));

            // The keys match the server's List parameter names one for one. Values travel as text,
            // and the server parses and checks them.
            var query = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("pageSize", parameters.PageSize),
                new KeyValuePair<string, string>("pageIndex", parameters.PageIndex),
                new KeyValuePair<string, string>("firstName", parameters.FirstName),
                new KeyValuePair<string, string>("lastName", parameters.LastName),
                new KeyValuePair<string, string>("dateOfBirth", parameters.DateOfBirth),
                new KeyValuePair<string, string>("dateOfLastMedia", parameters.DateOfLastMedia),
                new KeyValuePair<string, string>("cardId", parameters.CardId),
                new KeyValuePair<string, string>("orderBy", parameters.OrderBy),
                new KeyValuePair<string, string>("orderDirection", parameters.OrderDirection),
                new KeyValuePair<string, string>("searchMode", parameters.SearchMode)
            };
            // The path is the v4/patient route prefix followed by the empty List route.
            return _client.GetAsync<PatientList>(_client.BuildUri("/v4/patient", query));
        }
    }
}
