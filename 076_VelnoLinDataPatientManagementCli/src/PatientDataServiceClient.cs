using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.PatientManagement.Client
{
    /// <summary>
    /// HTTP client of the patient data service. Reading by key or guid, saving and deleting are the data service
    /// base's; the searches go to the service's actions ("PatientDataService/[action]") with the query in the body.
    /// Each operation has an async form that sends the request and a blocking form that runs it synchronously.
    /// As the legacy patient data service it saves and searches several patients at a time through the same actions.
    /// </summary>
    public class PatientDataServiceClient : DataServiceClientBase<PatientDto>, IPatientDataService, ILegacyPatientDataService
    {
        public PatientDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
        }

        public override string ServiceName => "PatientDataService";

        public IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false)
            => AsyncExtensions.CallSynchronous(cancellationToken => SearchPatientsAsync(query, pageSize, pageIndex, includeDeleted, cancellationToken));

        /// <summary>
        /// One page of the patients matching the query; no body (none found) gives an empty list.
        /// </summary>
        public Task<IList<PatientDto>> SearchPatientsAsync(QueryList query, int pageSize, int pageIndex, bool includeDeleted, CancellationToken cancellationToken = default)
            => SearchAsync("SearchPatients", query, pageSize, pageIndex, includeDeleted, cancellationToken);

        /// <summary>
        /// Saves one patient after the other; a new patient gets its Guid first, so each result names the patient
        /// passed in.
        /// </summary>
        PatientSaveResults ILegacyPatientDataService.SaveAll(IEnumerable<PatientDto> patients)
        {
            return new PatientSaveResults(patients.Select(patient =>
            {
                if (patient.Guid == Guid.Empty)
                {
                    patient.Guid = Guid.NewGuid();
                }

                return new PatientSaveResult(Save(patient) ?? patient, null);
            }).ToList());
        }

        IEnumerable<PatientDto> ILegacyPatientDataService.SearchPatients(IQueryList query, int fromIndex, int pageSize, bool includeDeleted)
        {
            var patients = SearchPatients((QueryList)query, 0, 0, includeDeleted).Skip(fromIndex);
            return pageSize > 0 ? patients.Take(pageSize) : patients;
        }

        public int PostPatientQueryCount(QueryList query)
            => AsyncExtensions.CallSynchronous<QueryList, int>(PostPatientQueryCountAsync, query, default);

        /// <summary>
        /// The number of patients matching the query over all pages.
        /// </summary>
        public async Task<int> PostPatientQueryCountAsync(QueryList query, CancellationToken cancellationToken = default)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, $"{ServiceName}/PostPatientQueryCount");
            request.Content = Serializer.SerializeToStreamContent(query);

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<int>(Serializer).ConfigureAwait(false);
        }
    }
}
