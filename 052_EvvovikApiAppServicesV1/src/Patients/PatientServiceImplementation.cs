using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web.Http;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServicesTools.Framework;
using System.Web.Http.Routing;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// Patient services functionality
    /// </summary>
    [RoutePrefix("patient")]
    public class PatientServiceImplementation : ApiController
    {
        /// <summary>
        /// The patient data service instance resolved by the ows-framework
        /// </summary>
        private readonly IPatientDataService _patientDataService;

        /// <summary>
        /// The user data service instance resolved by the ows-framework
        /// </summary>
        private readonly IUserDataService _userDataService;

        /// <summary>
        /// The role data service instance resolved by the ows-framework
        /// </summary>
        private readonly IRoleDataService _roleDataService;

        /// <summary>
        /// WebAPI address resolver instance resolved by the ows-framework.
        /// </summary>
        private readonly IWebApiAddressResolver _addressResolver;

        /// <summary>
        /// Creates a new instance of the <see cref="PatientServiceImplementation"/> class.
        /// </summary>
        /// <param name="patientDataService">The patient data service instance resolved by the ows-framework</param>
        /// <param name="userDataService">The user data service instance resolved by the ows-framework</param>
        /// <param name="roleDataService">The role data service instance resolved by the ows-framework</param>
        /// <param name="addressResolver">WebAPI address resolver instance resolved by the ows-framework.</param>
        public PatientServiceImplementation(
            IPatientDataService patientDataService,
            IUserDataService userDataService,
            IRoleDataService roleDataService,
            IWebApiAddressResolver addressResolver)
        {
            _patientDataService = patientDataService;
            _userDataService = userDataService;
            _roleDataService = roleDataService;
            _addressResolver = addressResolver;
        }

        /// <summary>
        /// Service function, which returns a single patient.
        /// </summary>
        /// <param name="id">The patient id which should be used to get the patient. Must be a guid.</param>
        /// <returns>The requested patient</returns>
        [HttpGet]
        [Route("")]
        [ActionName("Patient")]
        public PatientInfo Get(string id)
        {
            var patientDto = GetPatient(Transform.ToGuid(id, "id").Value);
            return patientDto.ToAppServiceDto(_userDataService.GetAll(), GetMediaListUrl(patientDto));
        }

        /// <summary>
        /// Service function, which returns the patients directly as a JSON list object.
        /// </summary>
        /// <param name="pageSize">The result page size.</param>
        /// <param name="pageIndex">The result page index.</param>
        /// <param name="firstName">Optional search filter for the first name.</param>
        /// <param name="lastName">Optional search filter for the last name.</param>
        /// <param name="dateOfBirth">Optional search filter for the date of birth. (Exact match) Format yyyy-MM-dd</param>
        /// <param name="dateOfLastMedia">Optional search filter for the date of last media. (Exact match) Format yyyy-MM-dd</param>
        /// <param name="cardId">Optional search filter for the card id.</param>
        /// <param name="orderBy">Optional order attribute. Must be one of: firstName, lastName, dateOfBirth, cardId, dateOfLastMedia</param>
        /// <param name="orderDirection">Optional order direction. Must be a value of the following colum: <see cref="SearchOrder"/></param>
        /// <param name="searchMode">Optional search mode. Must be a value of the following colum: <see cref="SearchMode"/></param>
        /// <param name="includePatientCount">Optional parameter to include the complete count of patients without limitation in the resulting response element.</param>
        /// <returns>Returns all patients where the match counts, and the amount of entries per page.</returns>
        [HttpGet]
        [Route("list")]
        [ActionName("PatientList")]
        public object List(
            string pageSize,
            string pageIndex,
            string firstName = null,
            string lastName = null,
            string dateOfBirth = null,
            string dateOfLastMedia = null,
            string cardId = null,
            string orderBy = null,
            string orderDirection = null,
            string searchMode = null,
            bool includePatientCount = false)
        {
            // Parses and validates every query parameter in order; pageSize and pageIndex must be
            // integers of zero or more. The final projection flattens the nested anonymous pairs
            // back into flat fields.
            var values = Transform
                   .InRange(Transform.ToInt(pageSize, "pageSize"), 0, int.MaxValue)
                .SelectMany(pageSizeValue => Transform.InRange(Transform.ToInt(pageIndex, "pageIndex"), 0, int.MaxValue),
                    (pageSizeValue, pageIndexValue) => new { pageSizeValue, pageIndexValue })
                .SelectMany(c => Transform.ToSearchString(firstName, "firstName"),
                    (c, firstNameValue) => new { c, firstNameValue })
                .SelectMany(c => Transform.ToSearchString(lastName, "lastName"),
                    (c, lastNameValue) => new { c, lastNameValue })
                .SelectMany(c => Transform.ToDateOptional(dateOfBirth, "dateOfBirth"),
                    (c, dateOfBirthValue) => new { c, dateOfBirthValue })
                .SelectMany(c => Transform.ToDateOptional(dateOfLastMedia, "dateOfLastMedia"),
                    (c, dateOfLastMediaValue) => new { c, dateOfLastMediaValue })
                .SelectMany(c => Transform
                    .ToMappedValues(orderBy, "orderBy",
                        new Tuple<string, string>(null, null),
                        new Tuple<string, string>("firstName", "FirstName"),
                        new Tuple<string, string>("lastName", "LastName"),
                        new Tuple<string, string>("dateOfBirth", "BirthDate"),
                        new Tuple<string, string>("cardId", "CardId"),
                        new Tuple<string, string>("dateOfLastMedia", "LatestMediaDate")),
                    (c, orderByValue) => new { c, orderByValue })
                .SelectMany(c => Transform.ToEnum<SearchOrder>(orderDirection, "orderDirection", SearchOrder.asc),
                    (c, orderDirectionValue) => new { c, orderDirectionValue })
                .SelectMany(c => Transform.ToEnum<SearchMode>(searchMode, "searchMode", SearchMode.lax),
                    (c, searchModeValue) => new
                    {
                        c.c.c.c.c.c.c.pageSizeValue,
                        c.c.c.c.c.c.c.pageIndexValue,
                        c.c.c.c.dateOfBirthValue,
                        c.c.c.dateOfLastMediaValue,
                        c.c.c.c.c.c.firstNameValue,
                        c.c.c.c.c.lastNameValue,
                        c.c.orderByValue,
                        c.orderDirectionValue,
                        searchModeValue
                    });

            // Loaded once for the whole page so each patient's attending doctor is resolved from
            // memory instead of by one lookup per row.
            var allDoctors = _userDataService.GetAll();

            QueryList queryList;
            QueryOperator queryOperator;
            string wildcard;

            // Lax mode ORs the name filters with a contains match, for example "ann" becomes
            // "%ann%". Any other mode ANDs them with exact equality and no wildcard.
            if (values.Value.searchModeValue == SearchMode.lax)
            {
                queryList = new OrQueryList();
                queryOperator = QueryOperator.Like;
                wildcard = "%";
            }
            else
            {
                queryList = new AndQueryList();
                queryOperator = QueryOperator.Equals;
                wildcard = string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(values.Value.firstNameValue))
            {
                queryList.AddQueryEntry("FirstName", wildcard + values.Value.firstNameValue + wildcard, queryOperator);
            }
            if (!string.IsNullOrWhiteSpace(values.Value.lastNameValue))
            {
                queryList.AddQueryEntry("LastName", wildcard + values.Value.lastNameValue + wildcard, queryOperator);
            }
            // Date filters always use exact equality, whatever the search mode.
            if (values.Value.dateOfBirthValue.HasValue)
            {
                queryList.AddQueryEntry("BirthDate", values.Value.dateOfBirthValue.Value, QueryOperator.Equals);
            }
            if (values.Value.dateOfLastMediaValue.HasValue)
            {
                queryList.AddQueryEntry("LatestMediaDate", values.Value.dateOfLastMediaValue.Value, QueryOperator.Equals);
            }
            // Without any filter the list is reset to an AND list, so the card id sub-list below
            // is combined with AND rather than ORed into an empty list.
            if (queryList.QueryElements.Count == 0)
            {
                queryList = new AndQueryList();
            }

            // The raw cardId is used directly rather than a value from the parsed set. It is added
            // as its own sub-list and uses the mode's wildcard and operator.
            if (!string.IsNullOrWhiteSpace(cardId))
            {
                var sub = new OrQueryList();
                sub.AddQueryEntry("CardId", wildcard + cardId + wildcard, queryOperator);
                queryList.AddSubQueryList(sub);
            }

            if (!string.IsNullOrWhiteSpace(values.Value.orderByValue))
            {
                var qOrderType = values.Value.orderDirectionValue == SearchOrder.asc
                    ? QueryOrderType.Ascending
                    : QueryOrderType.Descending;
                queryList.AddOrderByEntry(values.Value.orderByValue, qOrderType);
            }

            // The paged search and the overall count use the same query list, so OverallCount
            // counts every match while Patients holds only the requested page.
            var patients = _patientDataService.SearchPatients(queryList, values.Value.pageSizeValue, values.Value.pageIndexValue)
                .Select(patientDto => patientDto.ToAppServiceDto(allDoctors, GetMediaListUrl(patientDto)))
                .ToArray();

            // The response shape depends on this flag: a PatientList wrapper when it is set,
            // otherwise a bare array.
            if (includePatientCount)
            {
                var patientList = new PatientList
                {
                    OverallCount = _patientDataService.PostPatientQueryCount(queryList),
                    Patients = patients
                };
                return patientList;
            }
            return patients;
        }

        /// <summary>
        /// Service function, which creates a new patient.
        /// </summary>
        /// <param name="patientInfo">The patient info </param>
        /// <returns>The new created patient instance resulting from the request from the database.</returns>
        [HttpPut]
        [Route("")]
        [ActionName("CreatePatient")]
        public PatientInfo Create(PatientInfoCreate patientInfo)
        {
            // Validation faults from the data services are turned into an HTTP error response
            // built from the validation detail.
            try
            {
                // May create a doctor user before the patient is saved; if the patient save then
                // fails, that user remains.
                var attendingDoctorKey = TryGetOrCreateAttendingDoctor(patientInfo.AttendingDoctor);
                var saveDto = patientInfo.ToDataServiceDto(attendingDoctorKey);
                var patientDto = _patientDataService.Save(saveDto);
                return patientDto.ToAppServiceDto(_userDataService.GetAll(), GetMediaListUrl(patientDto));
            }
            catch (FaultException<ValidationResult> e)
            {
                throw this.CreateResponseException(e.Detail);
            }
        }

        /// <summary>
        /// Service function, which replaces the data of an existing patient.
        /// </summary>
        /// <param name="patientInfo">Optional properties must be disable with "-", the rest can be changed</param>
        /// <returns>The patient dataset.</returns>
        [HttpPost]
        [Route("")]
        [ActionName("UpdatePatient")]
        public PatientInfo Update(PatientInfoUpdate patientInfo)
        {
            try
            {
                // Throws not found when the id is unknown. The read-only check must run before any
                // doctor is resolved or created, so a refused update leaves no side effects.
                var patientDto = GetPatient(patientInfo.Id);
                if (patientDto.IsReadOnly())
                    throw this.ForbiddenException("Cannot modify a read only patient.");

                var attendingDoctorKey = TryGetOrCreateAttendingDoctor(patientInfo.AttendingDoctor);
                var saveDto = patientInfo.ToDataServiceDto(patientDto, attendingDoctorKey);
                // The media URL is built from the loaded patient's guid, which is the same patient
                // that is saved.
                return _patientDataService.Save(saveDto).ToAppServiceDto(_userDataService.GetAll(), GetMediaListUrl(patientDto));
            }
            catch (FaultException<ValidationResult> e)
            {
                throw this.CreateResponseException(e.Detail);
            }
        }

        #region HelperMethods

        private PatientDto GetPatient(Guid key)
        {
            var dto = _patientDataService.GetByGuid(key);
            if (dto == null)
                throw this.NotFoundException(key);
            return dto;
        }

        private string GetMediaListUrl(PatientDto patientDto)
            => $"{_addressResolver.GetBaseAddress(Request)}/media/list?patient={patientDto.Guid:D}";

        /// <summary>
        /// Returns null, meaning no attending doctor, when none is given or both names are blank.
        /// Otherwise it reuses a user that matches on last name and exactly on first name, or
        /// creates a new user with the doctor role.
        /// </summary>
        private int? TryGetOrCreateAttendingDoctor(UserInfo attendingDoctor)
        {
            if (attendingDoctor == null)
                return null;
            if (string.IsNullOrWhiteSpace(attendingDoctor.FirstName) && string.IsNullOrWhiteSpace(attendingDoctor.LastName))
                return null;
            // GetUsersByName runs with an empty first name, and the first-name match is an exact,
            // case-sensitive comparison done here.
            var dto = _userDataService.GetUsersByName(string.Empty, attendingDoctor.LastName, true).FirstOrDefault(uDto => uDto.FirstName == attendingDoctor.FirstName);
            if (dto != null)
            {
                // A name match that has no doctor role, compared ignoring case, is rejected
                // instead of a second user with that name being created.
                if (dto.Roles.All(roleDto => !RoleNames.Doctor.ToString().Equals(roleDto.RoleName, StringComparison.OrdinalIgnoreCase)))
                    throw this.BadRequestException("AttendingDoctor.RoleName");
                return dto.Key;
            }
            var role = _roleDataService.GetUserRoleByName(RoleNames.Doctor.ToString());
            var userDto = new UserDto
            {
                FirstName = attendingDoctor.FirstName,
                LastName = attendingDoctor.LastName,
                Roles = role.AsEnumerable().ToList()
            };
            var result = _userDataService.Save(userDto);
            return result.Key;
        }

        #endregion
    }
}
