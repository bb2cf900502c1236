/*
 * Resolves which patient an import item belongs to and assigns one patient to many items; an
 * explicit assignment always takes precedence over patient info carried in the media.
 */
using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    public static class ImportExtensions
    {
        public static PatientImportInfo? GetEffectivePatient(this IMediaImportItem mediaImportItem) {
            var importItem = mediaImportItem.AssignedPatient;
            if (importItem == null) {
                // No assignment, so the media's own patient info is returned, which may itself be
                // null.
                return mediaImportItem.MediaInfo.PatientInfo;
            }
            return GetPatientImportInfo(mediaImportItem.AssignedPatient);
        }

        public static PatientImportInfo GetPatientImportInfo(IPatientModel patientModel) {
            return new PatientImportInfo {
                FirstName = patientModel.FirstName,
                LastName = patientModel.LastName,
                Sex = patientModel.Sex,
                Birthplace = patientModel.Birthplace,
                BirthDate = patientModel.BirthDate
            };
        }

        /// <summary>
        /// Overwrites every item's assignment; passing null clears them all, so GetEffectivePatient
        /// reverts to the media info.
        /// </summary>
        public static void AssignPatient(this IEnumerable<IMediaImportItem> mediaImportItems, IPatientModel patientModel) {
            foreach (var mediaImportItem in mediaImportItems) {
                mediaImportItem.AssignedPatient = patientModel;
            }
        }
    }
}
