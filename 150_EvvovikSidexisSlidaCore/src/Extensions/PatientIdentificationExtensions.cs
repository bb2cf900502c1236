/*
 * Builds a PatientInfo from an external identification. It trims both names, parses the birth date
 * through BirthDateParser.TryParse and always marks the card id as external.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    using VelnoLin.Tools.Extensions.Patient;

    public static class PatientIdentificationExtensions
    {
        public static PatientInfo ToExternalPatientInfo(this IPatientIdentification patientIdentification)
        {
            // The null-conditional trim keeps a missing name null instead of throwing.
            string patientFirstName = patientIdentification.FirstName?.Trim();
            string patientLastName = patientIdentification.LastName?.Trim();

            return new PatientInfo(
                patientFirstName,
                patientLastName,
                BirthDateParser.TryParse(patientIdentification.DateOfBirth),
                patientIdentification.ExternalCardId,
                true);
        }
    }
}
