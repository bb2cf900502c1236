using System;
using System.Linq;
using System.Web.Http;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V1.Media
{
    /// <summary>
    /// Media services functionality: the media list that the patients' MediaListUrl points to.
    /// </summary>
    [RoutePrefix("media")]
    public class MediaServiceImplementation : ApiController
    {
        private readonly IPatientDataService _patientDataService;
        private readonly IMediaBaseDataService _mediaBaseDataService;

        public MediaServiceImplementation(IPatientDataService patientDataService, IMediaBaseDataService mediaBaseDataService)
        {
            _patientDataService = patientDataService;
            _mediaBaseDataService = mediaBaseDataService;
        }

        /// <summary>
        /// The media of a patient.
        /// </summary>
        /// <param name="patient">The patient id. Must be a guid.</param>
        [HttpGet]
        [Route("list")]
        [ActionName("MediaList")]
        public MediaInfo[] List(string patient)
        {
            var patientGuid = Transform.ToGuid(patient, "patient").Value;
            var patientDto = _patientDataService.GetByGuid(patientGuid);
            if (patientDto == null)
                throw this.NotFoundException(patientGuid);

            // Media refer to the patient by its database key, so the guid from the route is first
            // turned into that key.
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("PatientKey", patientDto.Key);

            // A page size of int.MaxValue on page 0 asks for all of the patient's media in one
            // response.
            return _mediaBaseDataService.SearchMediaBaseDtos(queryList, int.MaxValue, 0)
                .Select(ToAppServiceDto)
                .ToArray();
        }

        private static MediaInfo ToAppServiceDto(MediaBaseDto mediaBaseDto)
        {
            // The descriptor stays null when the medium has none; only its logical name and
            // classic take type are passed on.
            return new MediaInfo
            {
                Id = mediaBaseDto.Guid,
                Name = mediaBaseDto.Name,
                CreationTimeStamp = mediaBaseDto.CreationTimeStamp,
                AnatomicRegions = mediaBaseDto.AnatomicRegions,
                Descriptor = mediaBaseDto.Descriptor == null
                    ? null
                    : new DescriptorInfo
                    {
                        LogicalName = mediaBaseDto.Descriptor.LogicalName,
                        ClassicTakeType = mediaBaseDto.Descriptor.ClassicTakeType
                    }
            };
        }
    }
}
