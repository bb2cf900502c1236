using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.PatientManagement.WebApi
{
    /// <summary>
    /// The patient data service: the records' CRUD calls of 011's base, and the searches the patient data client (076)
    /// sends to PatientDataService/{action}, the query list in the body.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class PatientDataServiceController : DataServiceControllerBase<PatientDto>
    {
        private readonly IPatientDataService _patientDataService;

        public PatientDataServiceController(IPatientDataService patientDataService, IDataServiceBase<PatientDto> dataServiceBase, ILoggerService loggerService)
            : base(dataServiceBase, loggerService)
        {
            _patientDataService = patientDataService ?? throw new ArgumentNullException(nameof(patientDataService));
        }

        /// <summary>
        /// One page of the patients the query selects; deleted patients only when asked for.
        /// </summary>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public IList<PatientDto> SearchPatients([FromBody] QueryList query, [FromQuery] int pageSize, [FromQuery] int pageIndex, [FromQuery] bool includeDeleted = false)
        {
            return _patientDataService.SearchPatients(query, pageSize, pageIndex, includeDeleted);
        }

        /// <summary>
        /// The number of patients the query selects.
        /// </summary>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public int PostPatientQueryCount([FromBody] QueryList query)
        {
            return _patientDataService.PostPatientQueryCount(query);
        }
    }
}
