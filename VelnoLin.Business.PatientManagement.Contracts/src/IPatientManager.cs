using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Patient;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// Finds, opens, saves and deletes patients and keeps the patient currently opened.
    /// </summary>
    public interface IPatientManager
    {
        /// <summary>
        /// The patient currently opened, or null.
        /// </summary>
        IPatientModel CurrentPatientModel { get; }

        /// <summary>
        /// Makes the patient the currently opened one.
        /// </summary>
        void SetCurrentPatientModel(IPatientModel patientModel);

        /// <summary>
        /// Opens the patient: it becomes the current one. Returns it.
        /// </summary>
        IPatientModel OpenPatientModel(Guid patientGuid);

        /// <summary>
        /// True if the current patient may be closed now.
        /// </summary>
        bool CanClosePatientModel();

        void ClosePatientModel();

        /// <summary>
        /// The patient of the Guid; throws an OwsElementNotFoundException if there is none.
        /// </summary>
        IPatientModel GetPatientModel(Guid patientGuid);

        /// <summary>
        /// The patient of the Guid; <paramref name="useCache"/> false reads it again from the
        /// store, <paramref name="includeDeleted"/> also finds patients marked deleted.
        /// Throws an OwsElementNotFoundException if there is none.
        /// </summary>
        IPatientModel GetPatientModel(Guid patientGuid, bool useCache, bool includeDeleted);

        /// <summary>
        /// The patient of the database key; throws an OwsElementNotFoundException if there is none.
        /// </summary>
        IPatientModel GetPatientModel(int patientId);

        /// <summary>
        /// The patient of the Guid, or null; <paramref name="includeDeleted"/> also finds patients marked deleted.
        /// </summary>
        IPatientModel TryGetPatient(Guid patientGuid, bool includeDeleted);

        /// <summary>
        /// The patient of the Guid; <paramref name="includeDeleted"/> also finds patients marked deleted.
        /// </summary>
        IPatientModel GetPatient(Guid patientGuid, bool includeDeleted);

        IEnumerable<IPatientModel> GetAllPatientModels();

        /// <summary>
        /// The patients of a page of the patient list (<paramref name="count"/> 0: all from
        /// <paramref name="start"/> on).
        /// </summary>
        IEnumerable<IPatientModel> GetAllPatientModels(int start, int count, bool includeDeleted);

        IEnumerable<Guid> GetAllPatientGuids(bool includeDeleted);

        /// <summary>
        /// The patients matching the names and birth date of the import info.
        /// </summary>
        IEnumerable<IPatientModel> GetPatients(PatientImportInfo patientImportInfo);

        /// <summary>
        /// The stored patient matching the import info, or null; <paramref name="isPatientExcluded"/>
        /// tells whether a matching patient exists but may not be used (for example one marked deleted).
        /// </summary>
        IPatientModel TryFindExistingPatient(PatientImportInfo patientImportInfo, out bool isPatientExcluded);

        /// <summary>
        /// True if the import info holds what a patient needs (names and birth date).
        /// </summary>
        bool IsPatientDataValid(PatientImportInfo patientImportInfo);

        /// <summary>
        /// The number of media of the patient; <paramref name="includeDeleted"/> also counts deleted media.
        /// </summary>
        int GetPatientMediaCount(IPatientModel patientModel, bool includeDeleted);

        void SavePatientModel(IPatientModel patientModel);

        /// <summary>
        /// A new patient (not yet saved) with the names, birth date and card id of
        /// <paramref name="patientInfo"/>.
        /// </summary>
        IPatientModel CreatePatientModel(PatientInfo patientInfo);

        /// <summary>
        /// An edit model of the patient matching the import info, or of a new patient built from it.
        /// </summary>
        IPatientEditModel GetOrCreateFromImportInfo(PatientImportInfo patientImportInfo);

        /// <summary>
        /// Saves the edited patient, creating it if it is new; returns the saved patient.
        /// </summary>
        IPatientModel CreateOrUpdate(IPatientEditModel patientEditModel);

        /// <summary>
        /// Marks the patient deleted.
        /// </summary>
        void DeletePatientModel(IPatientModel patientModel);

        /// <summary>
        /// Takes back the deletion mark of the patient.
        /// </summary>
        void UndeletePatientModel(IPatientModel patientModel);

        /// <summary>
        /// Takes back the deletion mark of the patient and returns the patient as it now stands.
        /// </summary>
        IPatientModel UndeletePatient(IPatientModel patientModel);

        /// <summary>
        /// Takes a read lock on the patient (for editing it).
        /// </summary>
        void ReadLockPatient(Guid patientGuid);

        /// <summary>
        /// Releases the locks taken on the patient.
        /// </summary>
        void ReleasePatient(Guid patientGuid);
    }
}
