using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// Extension methods for the patient settings
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Transforms a patientDto from ows to a app services patient info dto.
        /// </summary>
        /// <param name="patientDto">The patient dto with the source data</param>
        /// <param name="users">The list of users to search the attending doctor in.</param>
        /// <param name="mediaListUrl">The media list url of the patient</param>
        /// <returns>The transformed values</returns>
        public static PatientInfo ToAppServiceDto(this PatientDto patientDto, IList<UserDto> users, string mediaListUrl)
        {
            // Sex is converted between enum types by name, so both enums must keep the same member
            // names or Enum.Parse throws.
            return new PatientInfo
            {
                Id = patientDto.Guid,
                FirstName = patientDto.FirstName,
                LastName = patientDto.LastName,
                Sex = (Sex)Enum.Parse(typeof(Sex), patientDto.Sex.ToString()),
                BirthDate = patientDto.BirthDate,
                EntryDate = patientDto.EntryDate,
                InsuranceNumber = patientDto.InsuranceNumber,
                CardId = patientDto.CardId,
                IsReadOnly = patientDto.IsReadOnly(),
                LastMediaDate = patientDto.LatestMediaDate,
                Birthplace = patientDto.Birthplace,
                AttendingDoctor= users.FromKey(patientDto.AttendingDoctorId),
                MediaListUrl = mediaListUrl
            };
        }

        /// <summary>
        /// Transforms a patient info to a patient dto
        /// </summary>
        /// <param name="patientInfo">The patient info with the source data.</param>
        /// <param name="attendingDoctorKey">The key of the attending doctor.</param>
        /// <returns>The transformed values.</returns>
        public static PatientDto ToDataServiceDto(this PatientInfoCreate patientInfo, int? attendingDoctorKey)
        {
            return new PatientDto
            {
                FirstName = patientInfo.FirstName,
                LastName = patientInfo.LastName,
                Sex = patientInfo.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>(),
                BirthDate = patientInfo.BirthDate,
                EntryDate = patientInfo.EntryDate,
                InsuranceNumber = patientInfo.InsuranceNumber,
                CardId = patientInfo.CardId,
                IsCardIdExternal = false,
                Birthplace = patientInfo.Birthplace,
                AttendingDoctorId = attendingDoctorKey
            };
        }

        /// <summary>
        /// Overwrites fields on the loaded dto in place and returns that same instance. EntryDate
        /// is kept. Card id and attending doctor are always replaced, so omitting the doctor clears
        /// it.
        /// </summary>
        public static PatientDto ToDataServiceDto(this PatientInfoUpdate patientInfo, PatientDto updateDto, int? attendingDoctorKey)
        {
            updateDto.CardId = patientInfo.CardId;
            updateDto.IsCardIdExternal = false;
            updateDto.FirstName = patientInfo.FirstName;
            updateDto.LastName = patientInfo.LastName;
            updateDto.Sex = patientInfo.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>();
            updateDto.BirthDate = patientInfo.BirthDate;
            updateDto.InsuranceNumber = patientInfo.InsuranceNumber;
            updateDto.Birthplace = patientInfo.Birthplace;
            updateDto.AttendingDoctorId = attendingDoctorKey;
            return updateDto;
        }

        /// <summary>
        /// Linear search over the supplied users; returns only the names, or null when the key is
        /// missing or not found.
        /// </summary>
        public static UserInfo FromKey(this IEnumerable<UserDto> attendingDoctorList, int? key)
        {
            if (!key.HasValue)
                return null;
            var dto = attendingDoctorList.FirstOrDefault(user => user.Key == key);
            return dto == null ? null : new UserInfo {FirstName = dto.FirstName, LastName = dto.LastName};
        }

        /// <summary>
        /// A patient is read only exactly when its card id is external; Update refuses such
        /// patients.
        /// </summary>
        public static bool IsReadOnly(this PatientDto patientDto)
        {
            return patientDto.IsCardIdExternal;
        }
    }
}
