/*
 * Holds patient fields as a plain data object that implements the patient model contract, with
 * freely settable properties. The state flags are fixed at construction: it reports as modified
 * but not loading, saving, creating or modifiable. The image and image-flag getters come in
 * synchronous and Task-based pairs that return the same stored value. FromPatientModel builds a
 * partial copy of another patient model, and the load, save and create lifecycle methods throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;

namespace Evvovik.Business.PatientManagement
{
    public partial class PatientData : IPatientModel, IIdentifyable
    {
        /// <summary>
        /// Backing list for MediaList; created empty in the constructor and never reassigned, so
        /// MediaList never returns null.
        /// </summary>
        private List<MediaBaseDto> _media;

        /// <summary>
        /// Ctor.
        /// </summary>
        public PatientData()
        {
            _media = new List<MediaBaseDto>();

            // The get-only flag properties can only be assigned here; IsModified starts true while
            // every progress flag starts false.
            CanModify = false;
            IsCreating = false;
            IsSaving = false;
            IsLoading = false;
            IsModified = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public int Key { get; set; }
        public bool IsDeleted { get; set; }
        public Guid Guid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Sex Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime EntryDate { get; set; }
        public string InsuranceNumber { get; set; }
        public string CardId { get; set; }
        public bool IsCardIdExternal { get; set; }
        public string PicturePath { get; set; }
        public int? AttendingDoctorId { get; set; }
        public DateTime? LatestMediaDate { get; set; }
        public string Birthplace { get; set; }
        public IUserModel AttendingDoctorModel { get; set; }
        public bool CanEditPatientData { get; private set; }
        public IOrderModel CurrentOrderModel { get; set; }
        public bool HasXRayImages { get; private set; }
        public bool IsTransient { get; private set; }
        public bool HasPatientImage { get; set; }

        public Task<bool> GetHasPatientImageAsync()
        {
            // Task.Run reads the property on a thread-pool thread, so the result reflects the
            // value when the task runs, not when the method is called.
            return Task.Run(() => HasPatientImage);
        }

        public bool GetHasPatientImage()
        {
            return HasPatientImage;
        }

        public MemoryStream PatientImage { get; set; }

        public async Task<MemoryStream> GetPatientImageAsync()
        {
            // Returns the same stream instance as GetPatientImage, not a copy, so callers share
            // its position and contents.
            return await Task.Run(() => PatientImage);
        }

        public MemoryStream GetPatientImage()
        {
            return PatientImage;
        }

        internal static PatientData FromPatientModel(IPatientModel patientModel)
        {
            // Copies only names, birth date, card id, its external flag and the deletion flag;
            // every other property keeps its default, e.g. Guid stays Guid.Empty and Key stays 0.
            return new PatientData
            {
                FirstName = patientModel.FirstName,
                LastName = patientModel.LastName,
                BirthDate = patientModel.BirthDate,
                CardId = patientModel.CardId,
                IsCardIdExternal = patientModel.IsCardIdExternal,
                IsDeleted = patientModel.IsDeleted
            };
        }


        public bool IsModified { get; }
        public bool IsLoading { get; }
        public bool IsSaving { get; }
        public bool IsCreating { get; }
        public bool CanModify { get; }
        public IEnumerable<MediaBaseDto> MediaList
        {
            get { return _media; }
        }
        public bool HasMediaLoaded { get; }

        public void SetMediaList(IEnumerable<MediaBaseDto> media)
        {
        }

        public void ResetMediaList()
        {
        }

        public void BeginLoad()
        {
            // Loading through this type is not supported, so callers must not drive the load
            // lifecycle on it.
            throw new NotSupportedException();
        }

        public void FinalizeLoad()
        {
            throw new NotSupportedException();
        }

        public void CancelLoad()
        {
            throw new NotSupportedException();
        }

        public void BeginSave()
        {
            throw new NotSupportedException();
        }

        public void FinalizeSave()
        {
            throw new NotSupportedException();
        }

        public void CancelSave()
        {
            throw new NotSupportedException();
        }

        public void BeginCreate()
        {
            throw new NotSupportedException();
        }

        public void FinalizeCreate()
        {
            throw new NotSupportedException();
        }

        public void SetPatientImageUnloaded()
        {
        }
    }
}
