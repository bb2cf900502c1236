using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// A patient with the personal data kept for it. The Begin/Finalize/Cancel methods bracket
    /// loading, saving and creating; the Is... flags tell which of these is under way.
    /// </summary>
    public interface IPatientModel : IIdentifyable, INotifyPropertyChanged
    {
        /// <summary>
        /// The database key; 0 for a patient not yet stored.
        /// </summary>
        int Key { get; set; }

        /// <summary>
        /// Settable here; <see cref="Guid.Empty"/> marks a patient not yet stored.
        /// </summary>
        new Guid Guid { get; set; }

        bool IsDeleted { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        Sex Sex { get; set; }

        /// <summary>
        /// The patient's sex as written to exchange formats (the same value as <see cref="Sex"/>).
        /// </summary>
        Sex Gender { get; }

        DateTime? BirthDate { get; set; }

        string Birthplace { get; set; }

        /// <summary>
        /// When the patient was entered.
        /// </summary>
        DateTime EntryDate { get; set; }

        string InsuranceNumber { get; set; }

        string CardId { get; set; }

        /// <summary>
        /// True if the card id was given by an external system (and may not be edited here).
        /// </summary>
        bool IsCardIdExternal { get; set; }

        string PicturePath { get; set; }

        int? AttendingDoctorId { get; set; }

        IUserModel AttendingDoctorModel { get; set; }

        /// <summary>
        /// The attending doctor (<see cref="AttendingDoctorModel"/>); null if the patient has none.
        /// </summary>
        IUserModel TryGetAttendingDoctor();

        /// <summary>
        /// The date of the patient's latest media; null if it has none.
        /// </summary>
        DateTime? LatestMediaDate { get; set; }

        bool CanEditPatientData { get; }

        bool HasXRayImages { get; }

        bool IsTransient { get; }

        bool HasPatientImage { get; set; }

        MemoryStream PatientImage { get; set; }

        bool GetHasPatientImage();

        Task<bool> GetHasPatientImageAsync();

        MemoryStream GetPatientImage();

        Task<MemoryStream> GetPatientImageAsync();

        /// <summary>
        /// Drops the loaded picture; it is read again when next asked for.
        /// </summary>
        void SetPatientImageUnloaded();

        bool IsModified { get; }

        bool IsLoading { get; }

        bool IsSaving { get; }

        bool IsCreating { get; }

        bool CanModify { get; }

        /// <summary>
        /// The patient's media, once loaded (see <see cref="HasMediaLoaded"/>).
        /// </summary>
        IEnumerable<MediaBaseDto> MediaList { get; }

        bool HasMediaLoaded { get; }

        void SetMediaList(IEnumerable<MediaBaseDto> media);

        void ResetMediaList();

        void BeginLoad();

        void FinalizeLoad();

        void CancelLoad();

        void BeginSave();

        void FinalizeSave();

        void CancelSave();

        void BeginCreate();

        void FinalizeCreate();
    }
}
