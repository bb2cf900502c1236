using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Data.FindingManagement.WebApi
{
    /// <summary>
    /// The finding data service: the records' CRUD calls of 011's base, and the pages of a patient's or a medium's
    /// findings that the finding data client asks FindingDataService/{action} for.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class FindingDataServiceController : DataServiceControllerBase<FindingDto>
    {
        private readonly IFindingDataService _findingDataService;

        public FindingDataServiceController(IFindingDataService findingDataService, IDataServiceBase<FindingDto> dataServiceBase, ILoggerService loggerService)
            : base(dataServiceBase, loggerService)
        {
            // Page queries go to the finding service. The CRUD calls of the base go through
            // dataServiceBase.
            _findingDataService = findingDataService ?? throw new ArgumentNullException(nameof(findingDataService));
        }

        /// <summary>
        /// When the query leaves a value out, includeDeleted is false and the int parameters bind
        /// as 0.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public IList<FindingDto> GetAllFindingsByPatientId([FromQuery] int patientId, [FromQuery] int pageSize, [FromQuery] int pageIndex, [FromQuery] bool includeDeleted = false)
        {
            // The synchronous call is used, so the request thread waits for the database read.
            return _findingDataService.GetAllFindingsByPatientId(patientId, pageSize, pageIndex, includeDeleted);
        }

        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public IList<FindingDto> GetAllFindingsByMediaId([FromQuery] int mediaId, [FromQuery] int pageSize, [FromQuery] int pageIndex, [FromQuery] bool includeDeleted = false)
        {
            return _findingDataService.GetAllFindingsByMediaId(mediaId, pageSize, pageIndex, includeDeleted);
        }
    }
}
