using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;

namespace Evvovik.Presentation.Export
{
    /// <summary>
    /// The patient shown and written into file names when an export is anonymized: a fixed
    /// placeholder name and no personal data. It is never stored; changes to it are ignored.
    /// </summary>
    internal sealed class AnonymousPatient : IPatientModel
    {
        /// <summary>
        /// These two names are what anonymized exports show and write into file names; changing
        /// them changes those names.
        /// </summary>
        public const string AnonymousLastName = "Anonymous";
        public const string AnonymousFirstName = "Patient";

        /// <summary>
        /// The values never change, so subscriptions are dropped and no event is ever raised.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Every setter here is empty: assignments are discarded and the getters keep returning the
        /// fixed values.
        /// </summary>
        public int Key { get { return 0; } set { } }

        public Guid Guid { get { return Guid.Empty; } set { } }

        Guid IIdentifyable.Guid => Guid.Empty;

        public bool IsDeleted { get { return false; } set { } }

        public string FirstName { get { return AnonymousFirstName; } set { } }

        public string LastName { get { return AnonymousLastName; } set { } }

        public Sex Sex { get { return Sex.Unknown; } set { } }

        public Sex Gender => Sex.Unknown;

        public DateTime? BirthDate { get { return null; } set { } }

        public string Birthplace { get { return string.Empty; } set { } }

        public DateTime EntryDate { get { return DateTime.MinValue; } set { } }

        public string InsuranceNumber { get { return string.Empty; } set { } }

        public string CardId { get { return string.Empty; } set { } }

        public bool IsCardIdExternal { get { return false; } set { } }

        public string PicturePath { get { return null; } set { } }

        public int? AttendingDoctorId { get { return null; } set { } }

        public IUserModel AttendingDoctorModel { get { return null; } set { } }

        public IUserModel TryGetAttendingDoctor() => null;

        public DateTime? LatestMediaDate { get { return null; } set { } }

        public bool CanEditPatientData => false;

        public bool HasXRayImages => false;

        /// <summary>
        /// Together with CanModify and CanEditPatientData being false, this marks the placeholder
        /// as neither stored nor editable.
        /// </summary>
        public bool IsTransient => true;

        public bool HasPatientImage { get { return false; } set { } }

        public MemoryStream PatientImage { get { return null; } set { } }

        public bool GetHasPatientImage() => false;

        public Task<bool> GetHasPatientImageAsync() => Task.FromResult(false);

        public MemoryStream GetPatientImage() => null;

        public Task<MemoryStream> GetPatientImageAsync() => Task.FromResult<MemoryStream>(null);

        public void SetPatientImageUnloaded()
        {
        }

        public bool IsModified => false;

        public bool IsLoading => false;

        public bool IsSaving => false;

        public bool IsCreating => false;

        public bool CanModify => false;

        public IEnumerable<MediaBaseDto> MediaList => Enumerable.Empty<MediaBaseDto>();

        /// <summary>
        /// The media list counts as loaded and is always empty; SetMediaList and ResetMediaList
        /// change nothing.
        /// </summary>
        public bool HasMediaLoaded => true;

        public void SetMediaList(IEnumerable<MediaBaseDto> media)
        {
        }

        public void ResetMediaList()
        {
        }

        // Nothing is loaded, saved or created for the placeholder.
        public void BeginLoad() { }

        public void FinalizeLoad() { }

        public void CancelLoad() { }

        public void BeginSave() { }

        public void FinalizeSave() { }

        public void CancelSave() { }

        public void BeginCreate() { }

        public void FinalizeCreate() { }
    }
}
