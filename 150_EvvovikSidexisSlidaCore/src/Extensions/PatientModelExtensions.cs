/*
 * Adapts the three patient model shapes to SLIDA-facing strings and to PatientInfo, the value
 * compared by the PatientInfo extensions. Birth date and card id formatting are delegated to
 * SlidaBirthdateConverter and SlidaCard, and a null model yields an empty string. Gender is mapped
 * here onto SlidaGender before conversion. IsPatientUpdateSlidaRelevant tells whether an edit
 * touches any field that feeds these outputs.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    public static class PatientModelExtensions
    {
        /// <summary>
        /// The isXRayControlBook flag is passed through unchanged to the converter; the legacy
        /// overload below does the same.
        /// </summary>
        public static string GetSlidaCompliantBirthDate(this IPatientModel patientModel, bool isXRayControlBook = false)
        {
            return patientModel != null ? SlidaBirthdateConverter.ConvertToString(patientModel.BirthDate, isXRayControlBook) : string.Empty;
        }

        public static string GetSlidaCompliantBirthDate(this IPatientLegacyModel patientModel, bool isXRayControlBook = false)
        {
            return patientModel != null ? SlidaBirthdateConverter.ConvertToString(patientModel.BirthDate, isXRayControlBook) : string.Empty;
        }

        /// <summary>
        /// The id, its external flag and reportInternalIdIfExternalIsMissing are all forwarded, so
        /// SlidaCard decides which id, if any, is reported.
        /// </summary>
        public static string GetSlidaCompliantCardId(this IPatientModel patient, bool reportInternalIdIfExternalIsMissing)
        {
            return (patient != null)
                ? SlidaCard.GetSlidaCompliantCardId(patient.CardId, patient.IsCardIdExternal, reportInternalIdIfExternalIsMissing)
                : string.Empty;
        }

        public static string GetSlidaCompliantCardId(this IPatientLegacyModel patient, bool reportInternalIdIfExternalIsMissing)
        {
            return (patient != null)
                ? SlidaCard.GetSlidaCompliantCardId(patient.CardId, patient.IsCardIdExternal, reportInternalIdIfExternalIsMissing)
                : string.Empty;
        }

        /// <summary>
        /// Only Male and Female map directly; any other Sex value becomes SlidaGender.Unknown.
        /// </summary>
        public static string GetSlidaCompliantGender(this IPatientModel patient)
        {
            string gender;

            var sex = patient.Sex;
            if (sex == VelnoLin.Tools.Sex.Male)
            {
                gender = SlidaGenderConverter.ConvertToString(SlidaGender.Male);
            }
            else if(sex == VelnoLin.Tools.Sex.Female)
            {
                gender = SlidaGenderConverter.ConvertToString(SlidaGender.Female);
            }
            else
            {
                gender = SlidaGenderConverter.ConvertToString(SlidaGender.Unknown);
            }

            return gender;
        }

        /// <summary>
        /// Same mapping as above, except that the legacy model exposes the value as Gender.
        /// </summary>
        public static string GetSlidaCompliantGender(this IPatientLegacyModel patient)
        {
            string gender;

            var sex = patient.Gender;
            if (sex == VelnoLin.Tools.Sex.Male)
            {
                gender = SlidaGenderConverter.ConvertToString(SlidaGender.Male);
            }
            else if(sex == VelnoLin.Tools.Sex.Female)
            {
                gender = SlidaGenderConverter.ConvertToString(SlidaGender.Female);
            }
            else
            {
                gender = SlidaGenderConverter.ConvertToString(SlidaGender.Unknown);
            }

            return gender;
        }

        /// <summary>
        /// A difference in any of the seven listed fields makes the update relevant. String fields
        /// use ordinal, case-sensitive comparison, so a casing-only edit counts. Birth date uses
        /// object.Equals, so two missing dates are equal.
        /// </summary>
        public static bool IsPatientUpdateSlidaRelevant(this IPatientModel oldPatient, IPatientModel newPatient)
        {
            if (oldPatient.AttendingDoctorId != newPatient.AttendingDoctorId ||
                oldPatient.CardId != newPatient.CardId ||
                oldPatient.Sex != newPatient.Sex ||
                oldPatient.FirstName != newPatient.FirstName ||
                oldPatient.LastName != newPatient.LastName ||
                !object.Equals(oldPatient.BirthDate, newPatient.BirthDate) ||
                oldPatient.IsCardIdExternal != newPatient.IsCardIdExternal)
            {
                return true;
            }
         
            return false;
        }

        /// <summary>
        /// Names are trimmed, with null kept as null, so surrounding spaces do not affect
        /// IdentityEquals or the change rules; the card id is passed as is.
        /// </summary>
        public static PatientInfo ToPatientInfo(this IPatientModel patientModel)
        {
            return new PatientInfo(patientModel.FirstName?.Trim(), patientModel.LastName?.Trim(), patientModel.BirthDate, patientModel.CardId, patientModel.IsCardIdExternal);
        }

        public static PatientInfo ToPatientInfo(this IPatientLegacyModel patientModel)
        {
            return new PatientInfo(patientModel.FirstName?.Trim(), patientModel.LastName?.Trim(), patientModel.BirthDate, patientModel.CardId, patientModel.IsCardIdExternal);
        }
        
        /// <summary>
        /// Each edit-model field is read through Get() and passed untrimmed, unlike the two
        /// overloads above.
        /// </summary>
        public static PatientInfo ToPatientInfo(this IPatientEditModel patient)
        {
            return new PatientInfo(patient.FirstName.Get(), patient.LastName.Get(), patient.BirthDate.Get(), patient.CardId.Get(), patient.IsCardIdExternal.Get());
        }
    }
}
