/*
 * Converts patient DTOs, full or compact, into PatientInfo values and compares two PatientDto
 * records field by field. Both conversions pass the same five fields in the same order. The
 * comparison treats two nulls as equal and a single null as unequal.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Patient;

namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    public static class PatientDtoExtensions
    {
        public static PatientInfo ToPatientInfo(this PatientDto patient)
        {
            return new PatientInfo(patient.FirstName, patient.LastName, patient.BirthDate, patient.CardId, patient.IsCardIdExternal);
        }

        public static PatientInfo ToPatientInfo(this PatientCompactDto patient)
        {
            return new PatientInfo(patient.FirstName, patient.LastName, patient.BirthDate, patient.CardId, patient.IsCardIdExternal);
        }

        /// <summary>
        /// True only when the card id is flagged external and is non-empty; a null or empty id with
        /// the flag set gives false.
        /// </summary>
        public static bool HasExternalCardId(this PatientDto patientDto)
        {
            return patientDto.IsCardIdExternal
                   && !string.IsNullOrEmpty(patientDto.CardId);
        }

        public static bool IsPayloadEqualsTo(this PatientDto sourcePatientDto, PatientDto targetPatientDto)
        {
            if (sourcePatientDto == null
                && targetPatientDto == null)
            {
                return true;
            }

            if (sourcePatientDto == null
                || targetPatientDto == null)
            {
                return false;
            }

            // Birth dates match when both are absent, or both are present and equal. For example,
            // null against a date fails at the HasValue check, so Value is never read on a null.
            var hasEqualNullDem = sourcePatientDto.BirthDate.HasValue == targetPatientDto.BirthDate.HasValue;
            var hasEqualBirthdayDate = hasEqualNullDem
                                     && (!sourcePatientDto.BirthDate.HasValue
                                        || sourcePatientDto.BirthDate.Value == targetPatientDto.BirthDate.Value);

            // Sex and AttendingDoctorId are compared too, although ToPatientInfo does not carry
            // them. Strings use ordinal equality, so any difference in case or whitespace makes
            // the records unequal.
            return sourcePatientDto != null
                   && targetPatientDto != null
                   && sourcePatientDto.FirstName == targetPatientDto.FirstName
                   && sourcePatientDto.LastName == targetPatientDto.LastName
                   && hasEqualBirthdayDate
                   && sourcePatientDto.Sex == targetPatientDto.Sex
                   && sourcePatientDto.IsCardIdExternal == targetPatientDto.IsCardIdExternal
                   && sourcePatientDto.CardId == targetPatientDto.CardId
                   && sourcePatientDto.AttendingDoctorId == targetPatientDto.AttendingDoctorId;
        }
    }
}
