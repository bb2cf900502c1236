using System.Net.Http;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using Evvovik.Api.AppServices.V2.Types.Patient;

namespace Evvovik.Api.AppServices.V2.Patients
{
    /// <summary>
    /// Turns a stored patient into the patient of the app services, with its attending doctor and
    /// the URL of its media list on the host that received the request.
    /// </summary>
    public class PatientConverter
    {
        private readonly IUserDataService _userDataService;
        private readonly IWebApiAddressResolver _addressResolver;

        public PatientConverter(IUserDataService userDataService, IWebApiAddressResolver addressResolver)
        {
            _userDataService = userDataService;
            _addressResolver = addressResolver;
        }

        public PatientInfo ToAppServiceDto(PatientDto patientDto, HttpRequestMessage request)
        {
            return patientDto.ToAppServiceDto(_userDataService.GetAll(), GetMediaListUrl(patientDto, request));
        }

        private string GetMediaListUrl(PatientDto patientDto, HttpRequestMessage request)
            => $"{_addressResolver.GetBaseAddress(request)}/v2/media/list?patient={patientDto.Guid:D}";
    }
}
