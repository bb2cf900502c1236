using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// A stored (or not yet stored) patient: its values live in the patient record
    /// (<see cref="Patient"/>), the attending doctor and the photo are read on first use.
    /// </summary>
    public class PatientModel : IPatientModelInternal
    {
        private readonly PatientDto _patient;
        private readonly Func<int, IUserModel> _findDoctor;
        private readonly Func<Guid, MemoryStream> _loadImage;
        private List<MediaBaseDto> _media;
        private IUserModel _attendingDoctor;
        private bool _isAttendingDoctorRead;
        private MemoryStream _patientImage;
        private bool _isImageLoaded;
        /// <summary>
        /// Null means unknown, which falls back to PicturePath.
        /// </summary>
        private bool? _hasPatientImage;

        /// <param name="patient">The record the model reads and writes.</param>
        /// <param name="findDoctor">The user of a key, or null (may be null: no doctor is looked up).</param>
        /// <param name="loadImage">The stored photo of a patient, or null (may be null: no photo is read).</param>
        public PatientModel(PatientDto patient, Func<int, IUserModel> findDoctor = null, Func<Guid, MemoryStream> loadImage = null)
        {
            _patient = patient ?? throw new ArgumentNullException(nameof(patient));
            _findDoctor = findDoctor;
            _loadImage = loadImage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PatientDto Patient => _patient;

        public int Key
        {
            get => _patient.Key;
            set => Set(value, _patient.Key, v => _patient.Key = v);
        }

        public Guid Guid
        {
            get => _patient.Guid;
            set => Set(value, _patient.Guid, v => _patient.Guid = v);
        }

        public bool IsDeleted
        {
            get => _patient.IsDeleted;
            set => Set(value, _patient.IsDeleted, v => _patient.IsDeleted = v);
        }

        public string FirstName
        {
            get => _patient.FirstName;
            set => Set(value, _patient.FirstName, v => _patient.FirstName = v);
        }

        public string LastName
        {
            get => _patient.LastName;
            set => Set(value, _patient.LastName, v => _patient.LastName = v);
        }

        public Sex Sex
        {
            get => _patient.Sex;
            set
            {
                if (Set(value, _patient.Sex, v => _patient.Sex = v))
                {
                    // Gender mirrors Sex, so its listeners are told too.
                    OnPropertyChanged(nameof(Gender));
                }
            }
        }

        public Sex Gender => Sex;

        public DateTime? BirthDate
        {
            get => _patient.BirthDate;
            set => Set(value, _patient.BirthDate, v => _patient.BirthDate = v);
        }

        public string Birthplace
        {
            get => _patient.Birthplace;
            set => Set(value, _patient.Birthplace, v => _patient.Birthplace = v);
        }

        public DateTime EntryDate
        {
            get => _patient.EntryDate;
            set => Set(value, _patient.EntryDate, v => _patient.EntryDate = v);
        }

        public string InsuranceNumber
        {
            get => _patient.InsuranceNumber;
            set => Set(value, _patient.InsuranceNumber, v => _patient.InsuranceNumber = v);
        }

        public string CardId
        {
            get => _patient.CardId;
            set => Set(value, _patient.CardId, v => _patient.CardId = v);
        }

        public bool IsCardIdExternal
        {
            get => _patient.IsCardIdExternal;
            set
            {
                if (Set(value, _patient.IsCardIdExternal, v => _patient.IsCardIdExternal = v))
                {
                    // Editability follows this flag.
                    OnPropertyChanged(nameof(CanEditPatientData));
                }
            }
        }

        public string PicturePath
        {
            get => _patient.PicturePath;
            set => Set(value, _patient.PicturePath, v => _patient.PicturePath = v);
        }

        public int? AttendingDoctorId
        {
            get => _patient.AttendingDoctorId;
            set
            {
                if (Set(value, _patient.AttendingDoctorId, v => _patient.AttendingDoctorId = v))
                {
                    // Another doctor: the one held so far is read again when asked for.
                    _attendingDoctor = null;
                    _isAttendingDoctorRead = false;
                    OnPropertyChanged(nameof(AttendingDoctorModel));
                }
            }
        }

        public IUserModel AttendingDoctorModel
        {
            get => TryGetAttendingDoctor();
            set
            {
                _attendingDoctor = value;
                _isAttendingDoctorRead = true;
                // Raises AttendingDoctorId only when the key differs, yet IsModified and
                // AttendingDoctorModel are always raised. A null doctor clears the key, and the
                // given doctor is kept without a lookup.
                Set(value?.Key, _patient.AttendingDoctorId, v => _patient.AttendingDoctorId = v, nameof(AttendingDoctorId));
                IsModified = true;
                OnPropertyChanged();
            }
        }

        public IUserModel TryGetAttendingDoctor()
        {
            if (!_isAttendingDoctorRead)
            {
                // The flag is set before the lookup, so a lookup that finds nothing or throws is
                // not repeated until AttendingDoctorId changes.
                _isAttendingDoctorRead = true;
                var doctorId = _patient.AttendingDoctorId;
                _attendingDoctor = doctorId.HasValue && _findDoctor != null ? _findDoctor(doctorId.Value) : null;
            }

            return _attendingDoctor;
        }

        public DateTime? LatestMediaDate
        {
            get => _patient.LatestMediaDate;
            set => Set(value, _patient.LatestMediaDate, v => _patient.LatestMediaDate = v);
        }

        /// <summary>
        /// The data of a patient whose card id comes from an external system are kept there.
        /// </summary>
        public bool CanEditPatientData => !IsCardIdExternal;

        /// <summary>
        /// Deleted media and media without a descriptor are ignored. This is false while media are
        /// not loaded.
        /// </summary>
        public bool HasXRayImages => _media != null && _media.Any(medium => !medium.IsDeleted && medium.Descriptor != null && medium.Descriptor.IsXRay);

        /// <summary>
        /// Key 0 marks a patient not yet stored. Such a patient never reads a photo.
        /// </summary>
        public bool IsTransient => Key == 0;

        public bool HasPatientImage
        {
            get => GetHasPatientImage();
            set
            {
                // Only a hint. After the photo is loaded or set, GetHasPatientImage goes by the
                // held stream and ignores this value.
                _hasPatientImage = value;
                OnPropertyChanged();
            }
        }

        public MemoryStream PatientImage
        {
            get => GetPatientImage();
            set
            {
                _patientImage = value;
                _isImageLoaded = true;
                _hasPatientImage = value != null;
                IsPatientImageChanged = true;
                IsModified = true;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasPatientImage));
            }
        }

        /// <summary>
        /// True if <see cref="PatientImage"/> was set since the photo was last stored or read.
        /// </summary>
        public bool IsPatientImageChanged { get; private set; }

        public bool GetHasPatientImage()
        {
            if (_isImageLoaded)
            {
                return _patientImage != null;
            }

            // An explicit hint wins over PicturePath. With no hint, a non-empty path counts as
            // having a photo.
            return _hasPatientImage ?? !string.IsNullOrEmpty(PicturePath);
        }

        public Task<bool> GetHasPatientImageAsync()
        {
            return Task.FromResult(GetHasPatientImage());
        }

        public MemoryStream GetPatientImage()
        {
            if (!_isImageLoaded)
            {
                _isImageLoaded = true;
                // Only a stored patient with a loader and a photo hint is read, by its Guid. A
                // null result is kept, so it is not read again until SetPatientImageUnloaded.
                _patientImage = _loadImage != null && !IsTransient && GetHasPatientImageUnloaded() ? _loadImage(Guid) : null;
            }

            return _patientImage;
        }

        public Task<MemoryStream> GetPatientImageAsync()
        {
            // Once loaded, no task is started. Otherwise the read runs on the thread pool.
            return _isImageLoaded ? Task.FromResult(_patientImage) : Task.Run(() => GetPatientImage());
        }

        public void SetPatientImageUnloaded()
        {
            // The next read loads the stored photo again, and any unsaved photo is dropped.
            _patientImage = null;
            _isImageLoaded = false;
            _hasPatientImage = null;
            IsPatientImageChanged = false;
        }

        /// <summary>
        /// The photo as set is the stored one now.
        /// </summary>
        internal void AcceptPatientImageStored()
        {
            IsPatientImageChanged = false;
        }

        public bool IsModified { get; private set; }

        public bool IsLoading { get; private set; }

        public bool IsSaving { get; private set; }

        public bool IsCreating { get; private set; }

        /// <summary>
        /// No change is allowed while a load, save or create is running.
        /// </summary>
        public bool CanModify => !IsLoading && !IsSaving && !IsCreating;

        public IEnumerable<MediaBaseDto> MediaList => _media ?? Enumerable.Empty<MediaBaseDto>();

        public bool HasMediaLoaded => _media != null;

        public void SetMediaList(IEnumerable<MediaBaseDto> media)
        {
            // Null still counts as loaded (an empty list), so HasMediaLoaded is true. Only
            // ResetMediaList returns to not loaded.
            _media = media?.ToList() ?? new List<MediaBaseDto>();
            OnPropertyChanged(nameof(MediaList));
            OnPropertyChanged(nameof(HasXRayImages));
        }

        public void ResetMediaList()
        {
            _media = null;
            OnPropertyChanged(nameof(MediaList));
            OnPropertyChanged(nameof(HasXRayImages));
        }

        public void BeginLoad() => IsLoading = true;

        public void FinalizeLoad()
        {
            // Values assigned while loading went through Set and marked the model modified, so
            // this clears it.
            IsLoading = false;
            IsModified = false;
        }

        public void CancelLoad() => IsLoading = false;

        public void BeginSave() => IsSaving = true;

        public void FinalizeSave()
        {
            IsSaving = false;
            IsModified = false;
        }

        public void CancelSave() => IsSaving = false;

        public void BeginCreate() => IsCreating = true;

        public void FinalizeCreate()
        {
            IsCreating = false;
            IsModified = false;
        }

        /// <summary>
        /// The creation failed; the patient stays new and modified.
        /// </summary>
        internal void CancelCreate() => IsCreating = false;

        public IPatientModel Clone()
        {
            // The record is cloned. The doctor and photo stream are shared by reference, while the
            // media list is a new list. Load, save and create flags are not copied, so the clone
            // starts with CanModify true.
            var clone = new PatientModel(_patient.Clone(), _findDoctor, _loadImage)
            {
                _attendingDoctor = _attendingDoctor,
                _isAttendingDoctorRead = _isAttendingDoctorRead,
                _patientImage = _patientImage,
                _isImageLoaded = _isImageLoaded,
                _hasPatientImage = _hasPatientImage,
                _media = _media?.ToList(),
                IsPatientImageChanged = IsPatientImageChanged,
                IsModified = IsModified
            };
            return clone;
        }

        public override string ToString() => $"{LastName}, {FirstName} ({Guid})";

        private bool GetHasPatientImageUnloaded() => _hasPatientImage ?? !string.IsNullOrEmpty(PicturePath);

        private bool Set<T>(T value, T current, Action<T> assign, [CallerMemberName] string propertyName = null)
        {
            // Equal values change nothing and raise nothing. The result tells callers whether to
            // raise dependent properties. Strings compare case-sensitively.
            if (EqualityComparer<T>.Default.Equals(value, current))
            {
                return false;
            }

            assign(value);
            IsModified = true;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
