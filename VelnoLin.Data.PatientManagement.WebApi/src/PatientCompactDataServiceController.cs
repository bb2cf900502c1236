using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.PatientManagement.WebApi
{
    /// <summary>
    /// The compact patient data service: the pages, counts, positions and slider data of the patient list that the
    /// compact patient client (076) asks PatientCompactDataService/{action} for, the query list in the body.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class PatientCompactDataServiceController : ControllerBase
    {
        private readonly IPatientCompactDataService _patientCompactDataService;

        public PatientCompactDataServiceController(IPatientCompactDataService patientCompactDataService)
        {
            _patientCompactDataService = patientCompactDataService ?? throw new ArgumentNullException(nameof(patientCompactDataService));
        }

        /// <summary>
        /// POST because the query list travels in the body, while the paging values come from the
        /// query string. fromIndex counts from 0, and a pageSize of 0 means no limit.
        /// </summary>
        [HttpPost]
        public Task<IEnumerable<PatientCompactDto>> Patients([FromBody] QueryList query, [FromQuery] int fromIndex, [FromQuery] int pageSize, CancellationToken cancellationToken)
        {
            return _patientCompactDataService.GetPatientsAsync(fromIndex, pageSize, query, cancellationToken);
        }

        [HttpPost]
        public Task<IEnumerable<Guid>> PatientGuids([FromBody] QueryList query, [FromQuery] int fromIndex, [FromQuery] int pageSize, CancellationToken cancellationToken)
        {
            return _patientCompactDataService.GetPatientGuidsAsync(fromIndex, pageSize, query, cancellationToken);
        }

        [HttpPost]
        public Task<int> PatientCount([FromBody] QueryList query, CancellationToken cancellationToken)
        {
            return _patientCompactDataService.GetPatientCountAsync(query, cancellationToken);
        }

        /// <summary>
        /// Gives -1 when the query does not select the patient.
        /// </summary>
        [HttpPost]
        public Task<int> IndexOfPatient([FromBody] QueryList query, [FromQuery] Guid patientGuid, CancellationToken cancellationToken)
        {
            return _patientCompactDataService.GetIndexOfPatientAsync(patientGuid, query, cancellationToken);
        }

        /// <summary>
        /// A patient not found is returned as null, which ASP.NET Core answers with 204 No Content
        /// by default.
        /// </summary>
        [HttpGet]
        public Task<PatientCompactDto> PatientByKey([FromQuery] int patientKey, CancellationToken cancellationToken)
        {
            return _patientCompactDataService.TryGetPatientAsync(patientKey, cancellationToken);
        }

        [HttpGet]
        public Task<PatientCompactDto> PatientByGuid([FromQuery] Guid patientGuid, CancellationToken cancellationToken)
        {
            return _patientCompactDataService.TryGetPatientAsync(patientGuid, cancellationToken);
        }

        /// <summary>
        /// A negative index makes the service throw, and an index past the last patient gives null.
        /// </summary>
        [HttpPost]
        public Task<PatientCompactDto> PatientAtIndex([FromBody] QueryList query, [FromQuery] int index, CancellationToken cancellationToken)
        {
            return _patientCompactDataService.TryGetPatientAtIndexAsync(index, query, cancellationToken);
        }

        /// <summary>
        /// letterGroupColumn names the property to group by. An empty one makes the service throw
        /// before any query runs.
        /// </summary>
        [HttpPost]
        public Task<IEnumerable<PatientSliderData>> SliderData([FromBody] QueryList query, [FromQuery] string letterGroupColumn, [FromQuery] bool orderByDescending,
            CancellationToken cancellationToken)
        {
            return _patientCompactDataService.GetSliderDataAsync(query, letterGroupColumn, orderByDescending, cancellationToken);
        }
    }
}
