using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Evvovik.Api.AppServices.V4.Types.Media;
using Evvovik.Api.AppServices.V4.Types.Patient;
using Evvovik.Api.AppServicesTools.Framework;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace Evvovik.Api.AppServices.V4
{
    /// <summary>
    /// Version 4 of the patient service, as the SIDEXIS link clients (115, 116) call it: the patient list (with the
    /// overall count) and a patient's media.
    /// </summary>
    [RoutePrefix("v4/patient")]
    public class V4PatientServiceFacade : ApiController
    {
        private readonly IPatientDataService _patientDataService;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IUserDataService _userDataService;

        /// <summary>
        /// The three data services are injected and held for the lifetime of this controller
        /// instance.
        /// </summary>
        public V4PatientServiceFacade(IPatientDataService patientDataService, IMediaBaseDataService mediaBaseDataService, IUserDataService userDataService)
        {
            _patientDataService = patientDataService;
            _mediaBaseDataService = mediaBaseDataService;
            _userDataService = userDataService;
        }

        /// <summary>
        /// One page of the patients the filters select, with the number of all that match. "lax" (the default) matches
        /// any name filter as a part of the name, "strict" all of them exactly; the dates always match exactly.
        /// </summary>
        [HttpGet]
        [Route("")]
        public PatientList List(string pageSize, string pageIndex, string firstName = null, string lastName = null, string dateOfBirth = null,
            string dateOfLastMedia = null, string cardId = null, string orderBy = null, string orderDirection = null, string searchMode = null)
        {
            // Both paging values are parsed from text and checked against the range 0 to
            // int.MaxValue before use.
            var size = Transform.InRange(Transform.ToInt(pageSize, "pageSize"), 0, int.MaxValue).Value;
            var index = Transform.InRange(Transform.ToInt(pageIndex, "pageIndex"), 0, int.MaxValue).Value;
            var birthDate = Transform.ToDateOptional(dateOfBirth, "dateOfBirth").Value;
            var lastMediaDate = Transform.ToDateOptional(dateOfLastMedia, "dateOfLastMedia").Value;
            // Maps the public sort names to patient field names; the null pair lets an absent
            // orderBy pass through as no ordering.
            var orderByField = Transform.ToMappedValues(orderBy, "orderBy",
                new Tuple<string, string>(null, null),
                new Tuple<string, string>("firstName", "FirstName"),
                new Tuple<string, string>("lastName", "LastName"),
                new Tuple<string, string>("dateOfBirth", "BirthDate"),
                new Tuple<string, string>("cardId", "CardId"),
                new Tuple<string, string>("dateOfLastMedia", "LatestMediaDate")).Value;
            // Anything other than "desc" in any letter case, including null, sorts ascending.
            var descending = string.Equals(orderDirection, "desc", StringComparison.OrdinalIgnoreCase);
            // Any value other than "strict", including null or a misspelling, falls back to lax.
            var strict = string.Equals(searchMode, "strict", StringComparison.OrdinalIgnoreCase);

            // Lax combines the filters with OR, strict with AND.
            QueryList queryList = strict ? new AndQueryList() : (QueryList)new OrQueryList();
            var queryOperator = strict ? QueryOperator.Equals : QueryOperator.Like;
            // In lax mode each name is wrapped for a Like match on any part, e.g. "mi" becomes
            // "%mi%"; strict leaves it bare for Equals.
            var wildcard = strict ? string.Empty : "%";
            // A blank or whitespace-only name adds no filter.
            if (!string.IsNullOrWhiteSpace(firstName))
            {
                queryList.AddQueryEntry("FirstName", wildcard + Transform.ToSearchString(firstName, "firstName").Value + wildcard, queryOperator);
            }
            if (!string.IsNullOrWhiteSpace(lastName))
            {
                queryList.AddQueryEntry("LastName", wildcard + Transform.ToSearchString(lastName, "lastName").Value + wildcard, queryOperator);
            }
            // Dates use Equals in both modes, but in lax mode they are still ORed with the name
            // filters.
            if (birthDate.HasValue)
            {
                queryList.AddQueryEntry("BirthDate", birthDate.Value, QueryOperator.Equals);
            }
            if (lastMediaDate.HasValue)
            {
                queryList.AddQueryEntry("LatestMediaDate", lastMediaDate.Value, QueryOperator.Equals);
            }
            // With no name or date filter, an empty AND list takes the place of the empty OR list,
            // so a card id alone or no filter at all is evaluated as a conjunction.
            if (queryList.QueryElements.Count == 0)
            {
                queryList = new AndQueryList();
            }
            // Added after the replacement above, so this sub-list is never discarded with the
            // empty list.
            if (!string.IsNullOrWhiteSpace(cardId))
            {
                var sub = new OrQueryList();
                sub.AddQueryEntry("CardId", wildcard + cardId + wildcard, queryOperator);
                queryList.AddSubQueryList(sub);
            }
            // Ordering is only added when orderBy mapped to a field.
            if (!string.IsNullOrWhiteSpace(orderByField))
            {
                queryList.AddOrderByEntry(orderByField, descending ? QueryOrderType.Descending : QueryOrderType.Ascending);
            }

            // All users are read once per request and matched to each patient in memory.
            var doctors = _userDataService.GetAll();
            // Count and page come from two separate queries over the same list; OverallCount is
            // every match, not the length of this page.
            return new PatientList
            {
                OverallCount = _patientDataService.PostPatientQueryCount(queryList),
                Patients = _patientDataService.SearchPatients(queryList, size, index).Select(p => ToPatientInfo(p, doctors)).ToArray()
            };
        }

        /// <summary>
        /// The media of the patient <paramref name="patientId"/>.
        /// </summary>
        [HttpGet]
        [Route("{patientId}/media")]
        public List<MediaInfo> MediaList(string patientId)
        {
            var patientGuid = Transform.ToGuid(patientId, "patientId").Value;
            var patient = _patientDataService.GetByGuid(patientGuid);
            // An unknown patient yields not found rather than an empty media list.
            if (patient == null)
            {
                throw this.NotFoundException(patientGuid);
            }

            var queryList = new AndQueryList();
            queryList.AddQueryEntry("PatientKey", patient.Key);
            // Page size int.MaxValue with index 0 returns every medium of the patient in a single
            // page.
            return _mediaBaseDataService.SearchMediaBaseDtos(queryList, int.MaxValue, 0).Select(ToMediaInfo).ToList();
        }

        private static PatientInfo ToPatientInfo(PatientDto patient, IList<UserDto> doctors)
        {
            // No attending doctor id, or one no user has, leaves AttendingDoctor null.
            var doctor = patient.AttendingDoctorId.HasValue ? doctors.FirstOrDefault(d => d.Key == patient.AttendingDoctorId.Value) : null;
            // IsReadOnly mirrors IsCardIdExternal. Sex is carried across by enum member name; a
            // name PatientSex lacks becomes Unknown.
            return new PatientInfo
            {
                Id = patient.Guid,
                CardId = patient.CardId,
                IsReadOnly = patient.IsCardIdExternal,
                FirstName = patient.FirstName,
                LastName = patient.LastName,
                Sex = Enum.TryParse(patient.Sex.ToString(), out PatientSex sex) ? sex : PatientSex.Unknown,
                BirthDate = patient.BirthDate,
                EntryDate = patient.EntryDate,
                InsuranceNumber = patient.InsuranceNumber,
                LastMediaDate = patient.LatestMediaDate,
                Birthplace = patient.Birthplace,
                AttendingDoctor = doctor == null ? null : new DoctorInfo { FirstName = doctor.FirstName, LastName = doctor.LastName }
            };
        }

        private static MediaInfo ToMediaInfo(MediaBaseDto medium)
        {
            return new MediaInfo
            {
                Id = medium.Guid,
                Name = medium.Name,
                CreationTimeStamp = medium.CreationTimeStamp,
                AnatomicRegions = string.IsNullOrEmpty(medium.AnatomicRegions) ? new string[0] : new[] { medium.AnatomicRegions },
                Descriptor = medium.Descriptor == null
                    ? null
                    : new DescriptorInfo { LogicalName = medium.Descriptor.LogicalName, ClassicTakeType = medium.Descriptor.ClassicTakeType }
            };
        }
    }
}
