/*
 * Maps between the patient data-service DTO and the app service patient types. PatientDto becomes
 * PatientInfo, with the attending doctor resolved from a user list and the media list URL passed
 * in. Create and update inputs become PatientDto, and the update variant writes into an existing
 * DTO. Sex crosses between the two enums by member name in both directions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using Evvovik.Api.AppServices.V2.Types.Patient;

namespace Evvovik.Api.AppServices.V2.Patients
{
    internal static class Extensions
    {
        #region AppService DTO

        /// <summary>
        /// Sex is converted through its name, so Enum.Parse throws if the data enum has a member
        /// the API enum lacks. IsReadOnly mirrors IsCardIdExternal, and a missing or unmatched
        /// doctor key gives a null AttendingDoctor.
        /// </summary>
        public static PatientInfo ToAppServiceDto(this PatientDto patientDto, IList<UserDto> users, string mediaListUrl)
        {
            return new PatientInfo
            {
                Id = patientDto.Guid,
                FirstName = patientDto.FirstName,
                LastName = patientDto.LastName,
                Sex = (Types.Patient.Sex)Enum.Parse(typeof(Types.Patient.Sex), patientDto.Sex.ToString()),
                BirthDate = patientDto.BirthDate,
                EntryDate = patientDto.EntryDate,
                InsuranceNumber = patientDto.InsuranceNumber,
                CardId = patientDto.CardId,
                IsReadOnly = IsReadOnly(patientDto),
                LastMediaDate = patientDto.LatestMediaDate,
                Birthplace = patientDto.Birthplace,
                AttendingDoctor = FromKey(users, patientDto.AttendingDoctorId),
                MediaListUrl = mediaListUrl
            };
        }

        #endregion

        #region DataService DTO

        /// <summary>
        /// EntryDate falls back to the current local time when the input has none, and the card ID
        /// of a new patient is marked as not external.
        /// </summary>
        public static PatientDto ToDataServiceDto(this PatientInfoCreate patientInfo, int? attendingDoctorKey)
        {
            return new PatientDto
            {
                FirstName = patientInfo.FirstName,
                LastName = patientInfo.LastName,
                Sex = patientInfo.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>(),
                BirthDate = patientInfo.BirthDate,
                EntryDate = patientInfo.EntryDate ?? DateTime.Now,
                InsuranceNumber = patientInfo.InsuranceNumber,
                CardId = patientInfo.CardId,
                IsCardIdExternal = false,
                Birthplace = patientInfo.Birthplace,
                AttendingDoctorId = attendingDoctorKey
            };
        }

        /// <summary>
        /// Mutates and returns the given updateDto. Every field listed is overwritten, even with
        /// nulls from the request, while fields not listed, such as EntryDate, keep their stored
        /// values. IsCardIdExternal is reset to false, so IsReadOnly reports false for the patient
        /// afterwards.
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

        #endregion

        /// <summary>
        /// Returns null for a null key or when no user matches; with duplicate keys the first match
        /// wins, and only the names are copied.
        /// </summary>
        public static UserInfo FromKey(this IEnumerable<UserDto> attendingDoctorList, int? key)
        {
            if(!key.HasValue)
                return null;

            var doctor = attendingDoctorList.FirstOrDefault(user => user.Key == key);

            if(doctor == null)
                return null;

            return new UserInfo()
            {
                FirstName = doctor.FirstName,
                LastName = doctor.LastName
            };
        }

        public static bool IsReadOnly(this PatientDto patientDto)
        {
            return patientDto.IsCardIdExternal;
        }
    }
}
