/*
 * Extension helpers that decide which patient data an import item should use. An assigned patient
 * model takes precedence over the patient info carried by the media. The model is converted into a
 * PatientImportInfo holding its name, sex, birthplace and birth date.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using System.Collections.Generic;
    using VelnoLin.Business.PatientManagement.Contracts;

    public static class ImportExtensions
    {
        /// <summary>
        /// The result is nullable because, with no assigned patient, it passes through the media's
        /// own PatientInfo. When a patient is assigned, the result is always built from that model.
        /// </summary>
        public static PatientImportInfo? GetEffectivePatient(this IMediaImportItem mediaImportItem)
        {
            if (mediaImportItem.AssignedPatient == null)
            {
                return mediaImportItem.MediaInfo.PatientInfo;
            }
            else
            {
                return GetPatientImportInfo(mediaImportItem.AssignedPatient);
            }
        }

        public static PatientImportInfo GetPatientImportInfo(this IPatientModel patientModel)
        {
            return new PatientImportInfo
            {
                FirstName = patientModel.FirstName,
                LastName = patientModel.LastName,
                Sex = patientModel.Sex,
                Birthplace = patientModel.Birthplace,
                BirthDate = patientModel.BirthDate
            };
        }

        /// <summary>
        /// Assigns the same model to every item and overwrites earlier assignments. Passing null
        /// clears them, which makes GetEffectivePatient fall back to media data.
        /// </summary>
        public static void AssignPatient(this IEnumerable<IMediaImportItem> mediaImportItems, IPatientModel patientModel)
        {
            foreach (IMediaImportItem item in mediaImportItems)
            {
                item.AssignedPatient = patientModel;
            }
        }
    }
}
