using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Finds, opens, saves and deletes the patients through the patient data service, and keeps the
    /// patient currently opened. It also decides whether that patient may be closed
    /// (<see cref="IPatientClosable"/>): not while a close protection is entered or a stakeholder objects.
    /// </summary>
    public partial class PatientManager : IPatientManager, IPatientClosable, IAppClosable
    {
        /// <summary>
        /// The functions are called on each use, not once, so a service registered after
        /// construction is still found.
        /// </summary>
        private readonly Func<IPatientDataService> _patientDataService;
        private readonly Func<IMediaBaseDataService> _mediaBaseDataService;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly Func<IUserManager> _userManager;
        private readonly Func<ILocker> _locker;
        private readonly Func<IPatientStorageService> _patientStorageService;
        /// <summary>
        /// Guards the cache, the locked set, the stakeholders, the protections and the current
        /// patient. Calls to the locker and to stakeholders are made outside it.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Holds only PatientModel instances with a non-empty Guid; see Remember.
        /// </summary>
        private readonly Dictionary<Guid, IPatientModel> _cache = new Dictionary<Guid, IPatientModel>();
        /// <summary>
        /// The patients read-locked through this manager. ReleasePatient acts only on these, so a
        /// Guid missing here is never released.
        /// </summary>
        private readonly HashSet<Guid> _lockedPatients = new HashSet<Guid>();
        private readonly List<IClosable> _closingStakeholders = new List<IClosable>();
        private readonly List<CloseProtection> _closeProtections = new List<CloseProtection>();
        private IPatientModel _currentPatient;

        /// <param name="patientDataService">Reads and stores the patients.</param>
        /// <param name="mediaBaseDataService">Counts the media of a patient.</param>
        /// <param name="eventAggregator">Publishes the saved patients.</param>
        /// <param name="userManager">Finds the attending doctors; null: patients are read without them.</param>
        /// <param name="locker">Locks the patients opened or edited; null: no lock is taken.</param>
        /// <param name="patientStorageService">Reads and stores the patient photos; null: photos are neither read nor stored.</param>
        public PatientManager(IPatientDataService patientDataService, IMediaBaseDataService mediaBaseDataService, IOwsEventAggregator eventAggregator,
            IUserManager userManager = null, ILocker locker = null, IPatientStorageService patientStorageService = null)
            : this(() => patientDataService, () => mediaBaseDataService, eventAggregator, () => userManager, () => locker, () => patientStorageService)
        {
            // Checked after the chained constructor has run. Otherwise a null service would
            // surface only on first use, as InvalidOperationException.
            if (patientDataService == null) throw new ArgumentNullException(nameof(patientDataService));
        }

        /// <summary>
        /// Takes the services through functions called on each use, so the manager can be built before
        /// the data services are registered. The optional ones may return null.
        /// </summary>
        internal PatientManager(Func<IPatientDataService> patientDataService, Func<IMediaBaseDataService> mediaBaseDataService, IOwsEventAggregator eventAggregator,
            Func<IUserManager> userManager, Func<ILocker> locker, Func<IPatientStorageService> patientStorageService)
        {
            _patientDataService = patientDataService ?? throw new ArgumentNullException(nameof(patientDataService));
            _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
            // May be null; events are then not published.
            _eventAggregator = eventAggregator;
            // Missing optional functions become functions returning null, so each use needs only
            // one null check.
            _userManager = userManager ?? (() => null);
            _locker = locker ?? (() => null);
            _patientStorageService = patientStorageService ?? (() => null);
        }

        /// <summary>
        /// A missing service fails here with a clear InvalidOperationException instead of a
        /// NullReferenceException deeper in.
        /// </summary>
        private IPatientDataService PatientData => _patientDataService() ?? throw new InvalidOperationException("No patient data service is available.");

        #region Current patient

        public IPatientModel CurrentPatientModel
        {
            get
            {
                lock (_sync)
                {
                    return _currentPatient;
                }
            }
        }

        /// <summary>
        /// The current patient holds a read lock while it is current; the lock of the patient current
        /// before is released (unless it is the same patient).
        /// </summary>
        public void SetCurrentPatientModel(IPatientModel patientModel)
        {
            IPatientModel previous;
            lock (_sync)
            {
                // Read under the lock, but the locker is called outside it.
                previous = _currentPatient;
            }

            bool isSamePatient = previous != null && patientModel != null && previous.Guid == patientModel.Guid;
            // Re-setting the same patient takes no second lock and keeps the one held. A patient
            // with an empty Guid (not stored) is not locked.
            if (patientModel != null && !isSamePatient && patientModel.Guid != Guid.Empty)
            {
                // The new lock is taken before anything changes. If it throws, the current patient
                // stays as it was.
                ReadLockPatient(patientModel.Guid);
            }

            lock (_sync)
            {
                _currentPatient = patientModel;
            }

            // Released only after the switch, so a failing release still leaves the new patient
            // current.
            if (previous != null && !isSamePatient)
            {
                ReleasePatient(previous.Guid);
            }
        }

        public IPatientModel OpenPatientModel(Guid patientGuid)
        {
            var patient = GetPatientModel(patientGuid, false, true);
            SetCurrentPatientModel(patient);
            return patient;
        }

        public bool CanClosePatientModel()
        {
            return IsPatientClosable();
        }

        /// <summary>The application closes its current patient on the way out, so it may close when the patient may.</summary>
        public bool IsAppClosable()
        {
            return IsPatientClosable();
        }

        /// <summary>
        /// Closes the current patient; the stakeholders are told before and after. Callers ask
        /// <see cref="CanClosePatientModel"/> first.
        /// </summary>
        public void ClosePatientModel()
        {
            // With no current patient the stakeholders are not told.
            if (CurrentPatientModel == null)
            {
                return;
            }

            // One snapshot serves both rounds, so the same stakeholders hear OnClosing and
            // OnClosed even if one attaches or detaches in between.
            var stakeholders = GetStakeholders();
            foreach (var stakeholder in stakeholders)
            {
                stakeholder.OnClosing();
            }

            // Clearing the current patient releases its read lock.
            SetCurrentPatientModel(null);

            foreach (var stakeholder in stakeholders)
            {
                stakeholder.OnClosed();
            }
        }

        public void AttachPatientClosingStakeholder(IClosable stakeholder)
        {
            if (stakeholder == null) throw new ArgumentNullException(nameof(stakeholder));

            lock (_sync)
            {
                // A stakeholder attached twice is kept once, so it is asked and told only once.
                if (!_closingStakeholders.Contains(stakeholder))
                {
                    _closingStakeholders.Add(stakeholder);
                }
            }
        }

        public void DetachPatientClosingStakeholder(IClosable stakeholder)
        {
            lock (_sync)
            {
                _closingStakeholders.Remove(stakeholder);
            }
        }

        public IDisposable EnterPatientCloseProtection(string reason)
        {
            // Each call returns its own protection. Closing stays blocked until every one is
            // disposed; disposing one twice does nothing more.
            var protection = new CloseProtection(this, reason);
            lock (_sync)
            {
                _closeProtections.Add(protection);
            }

            return protection;
        }

        public bool IsPatientClosable()
        {
            lock (_sync)
            {
                // Protections decide first. Stakeholders are asked on a copy and outside the lock,
                // so their callbacks do not run while _sync is held.
                if (_closeProtections.Count > 0)
                {
                    return false;
                }
            }

            // Any returned reason is an objection; a null or empty answer is none. With no
            // stakeholders the patient is closable.
            return GetStakeholders().All(stakeholder => !(stakeholder.CanCloseQuery()?.Any() ?? false));
        }

        private List<IClosable> GetStakeholders()
        {
            lock (_sync)
            {
                return _closingStakeholders.ToList();
            }
        }

        #endregion

        #region Reading

        public IPatientModel GetPatientModel(Guid patientGuid)
        {
            // Uses the cache and includes deleted patients.
            return GetPatientModel(patientGuid, true, true);
        }

        public IPatientModel GetPatientModel(Guid patientGuid, bool useCache, bool includeDeleted)
        {
            return TryGetPatientModel(patientGuid, useCache, includeDeleted)
                   ?? throw new OwsElementNotFoundException($"The patient with guid={patientGuid} cannot be found.");
        }

        public IPatientModel GetPatientModel(int patientId)
        {
            var dto = PatientData.GetByKey(patientId);
            if (dto == null)
            {
                throw new OwsElementNotFoundException($"The patient with key={patientId} cannot be found.");
            }

            // Reads by key from the store, deleted patients included. The fresh model replaces the
            // cached one.
            return Remember(CreateModel(dto));
        }

        public IPatientModel TryGetPatient(Guid patientGuid, bool includeDeleted)
        {
            // Always reads the store; the result still replaces the cached model.
            return TryGetPatientModel(patientGuid, false, includeDeleted);
        }

        public IPatientModel GetPatient(Guid patientGuid, bool includeDeleted)
        {
            return GetPatientModel(patientGuid, false, includeDeleted);
        }

        public IEnumerable<IPatientModel> GetAllPatientModels()
        {
            return GetAllPatientModels(0, 0, false);
        }

        public IEnumerable<IPatientModel> GetAllPatientModels(int start, int count, bool includeDeleted)
        {
            if (start < 0) throw new ArgumentOutOfRangeException(nameof(start));
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));

            IEnumerable<PatientDto> patients;
            // Example: start 20, count 10 asks the service for page 2 of size 10. Start 15, count
            // 10 reads all patients, skips 15 and takes 10. Count 0 means all from start on.
            if (count > 0 && start % count == 0)
            {
                // The page starts on a page border: the data service reads just that page.
                patients = PatientData.SearchPatients(new QueryList(), count, start / count, includeDeleted);
            }
            else
            {
                var all = (IEnumerable<PatientDto>)PatientData.SearchPatients(new QueryList(), 0, 0, includeDeleted) ?? Enumerable.Empty<PatientDto>();
                patients = count > 0 ? all.Skip(start).Take(count) : all.Skip(start);
            }

            // Listed models are not cached, unlike single reads. ToList reads the store once, not
            // on each enumeration.
            return (patients ?? Enumerable.Empty<PatientDto>()).Where(dto => dto != null).Select(CreateModel).ToList();
        }

        public IEnumerable<Guid> GetAllPatientGuids(bool includeDeleted)
        {
            return (PatientData.SearchPatients(new QueryList(), 0, 0, includeDeleted) ?? new List<PatientDto>())
                .Where(dto => dto != null)
                .Select(dto => dto.Guid)
                .ToList();
        }

        public int GetPatientMediaCount(IPatientModel patientModel, bool includeDeleted)
        {
            if (patientModel == null) throw new ArgumentNullException(nameof(patientModel));

            // A model without a key is looked up by Guid.
            int patientKey = patientModel.Key != 0 ? patientModel.Key : PatientData.GetByGuid(patientModel.Guid)?.Key ?? 0;
            if (patientKey == 0)
            {
                // A patient not yet stored has no media.
                return 0;
            }

            var mediaBaseDataService = _mediaBaseDataService() ?? throw new InvalidOperationException("No media data service is available.");
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientKey);
            if (!includeDeleted)
            {
                query.AddQueryEntry(nameof(MediaBaseDto.IsDeleted), false);
            }

            return (mediaBaseDataService.GetIds(query) ?? Enumerable.Empty<int>()).Count();
        }

        private IPatientModel TryGetPatientModel(Guid patientGuid, bool useCache, bool includeDeleted)
        {
            if (useCache)
            {
                lock (_sync)
                {
                    // A cached deleted patient is not returned when deleted ones are excluded. The
                    // lookup falls through to the store instead.
                    if (_cache.TryGetValue(patientGuid, out var cached) && (includeDeleted || !cached.IsDeleted))
                    {
                        return cached;
                    }
                }
            }

            var dto = PatientData.GetByGuid(patientGuid);
            if (dto == null || (dto.IsDeleted && !includeDeleted))
            {
                return null;
            }

            // The model read replaces the cache entry.
            return Remember(CreateModel(dto));
        }

        #endregion

        #region Import lookup

        public bool IsPatientDataValid(PatientImportInfo patientImportInfo)
        {
            // These are the three values GetPatients matches on; without them no lookup is tried.
            return !string.IsNullOrWhiteSpace(patientImportInfo.FirstName)
                   && !string.IsNullOrWhiteSpace(patientImportInfo.LastName)
                   && patientImportInfo.BirthDate.HasValue;
        }

        /// <summary>
        /// The stored patients (deleted ones too) of the same first and last name (trimmed, ignoring
        /// case) and birth date (the day); none for import info that lacks one of them.
        /// </summary>
        public IEnumerable<IPatientModel> GetPatients(PatientImportInfo patientImportInfo)
        {
            if (!IsPatientDataValid(patientImportInfo))
            {
                return new List<IPatientModel>();
            }

            string firstName = patientImportInfo.FirstName.Trim();
            string lastName = patientImportInfo.LastName.Trim();
            DateTime birthDate = patientImportInfo.BirthDate.Value.Date;

            // Only the birth date goes into the query; the names are compared here, so neither the
            // case nor blanks around them depend on how the store compares text.
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(PatientDto.BirthDate), birthDate);

            // Deleted patients are included, so TryFindExistingPatient can report them as excluded
            // instead of a new patient being created beside them.
            return (PatientData.SearchPatients(query, 0, 0, true) ?? new List<PatientDto>())
                .Where(dto => dto != null
                              && string.Equals(dto.FirstName?.Trim(), firstName, StringComparison.OrdinalIgnoreCase)
                              && string.Equals(dto.LastName?.Trim(), lastName, StringComparison.OrdinalIgnoreCase)
                              && dto.BirthDate.HasValue && dto.BirthDate.Value.Date == birthDate)
                .Select(CreateModel)
                .ToList();
        }

        /// <summary>
        /// The one stored patient of the names and birth date of the import info. When the import
        /// info has a card id, patients with another card id are other persons. The patient found is
        /// excluded (may not be used) when it is marked deleted; when several patients match, or only
        /// patients of another card id, none is returned and the match counts as excluded.
        /// </summary>
        public IPatientModel TryFindExistingPatient(PatientImportInfo patientImportInfo, out bool isPatientExcluded)
        {
            isPatientExcluded = false;
            if (!IsPatientDataValid(patientImportInfo))
            {
                return null;
            }

            var matches = GetPatients(patientImportInfo).ToList();
            if (!string.IsNullOrWhiteSpace(patientImportInfo.CardId))
            {
                string cardId = patientImportInfo.CardId.Trim();
                // A stored patient without a card id still matches an import that has one.
                var sameCard = matches
                    .Where(patient => string.IsNullOrWhiteSpace(patient.CardId) || string.Equals(patient.CardId.Trim(), cardId, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                // Example: two name and date matches, both with other card ids, give null and
                // excluded. No match at all gives null and not excluded.
                if (sameCard.Count == 0 && matches.Count > 0)
                {
                    isPatientExcluded = true;
                    return null;
                }

                matches = sameCard;
            }

            if (matches.Count == 0)
            {
                return null;
            }

            if (matches.Count > 1)
            {
                // Ambiguous: media are never attached to a patient picked at random.
                isPatientExcluded = true;
                return null;
            }

            var found = matches[0];
            // A single deleted match is returned, but marked excluded.
            isPatientExcluded = found.IsDeleted;
            // Cached only here, not in GetPatients.
            return Remember(found);
        }

        public IPatientEditModel GetOrCreateFromImportInfo(PatientImportInfo patientImportInfo)
        {
            var editModel = CreateEditModel();
            var existing = TryFindExistingPatient(patientImportInfo, out var isPatientExcluded);
            // An absent or excluded match gives a new, unsaved patient built from the import info.
            // An excluded patient is never loaded into the edit.
            if (existing != null && !isPatientExcluded)
            {
                editModel.InitializeFrom(existing);
                return editModel;
            }

            // Names are trimmed and the date cut to the day, as in matching, so the same import
            // finds this patient once it is saved.
            var dto = new PatientDto
            {
                FirstName = patientImportInfo.FirstName?.Trim(),
                LastName = patientImportInfo.LastName?.Trim(),
                BirthDate = patientImportInfo.BirthDate?.Date,
                Sex = patientImportInfo.Sex,
                Birthplace = patientImportInfo.Birthplace,
                CardId = NormalizeCardId(patientImportInfo.CardId),
                EntryDate = DateTime.Now
            };
            editModel.InitializeFrom(CreateModel(dto));
            return editModel;
        }

        #endregion

        #region Saving

        public IPatientModel CreatePatientModel(PatientInfo patientInfo)
        {
            if (patientInfo == null) throw new ArgumentNullException(nameof(patientInfo));

            // Values are taken as given, not trimmed. Key 0 makes SavePatientModel treat the
            // patient as new.
            return CreateModel(new PatientDto
            {
                FirstName = patientInfo.FirstName,
                LastName = patientInfo.LastName,
                BirthDate = patientInfo.BirthDate,
                CardId = patientInfo.CardId,
                IsCardIdExternal = patientInfo.IsCardIdExternal,
                EntryDate = DateTime.Now
            });
        }

        /// <summary>
        /// Stores the patient; a new one gets its Guid (if it has none) and its key. The photo is
        /// stored when it was changed. Publishes <see cref="PatientSavedEvent"/>.
        /// </summary>
        public void SavePatientModel(IPatientModel patientModel)
        {
            if (patientModel == null) throw new ArgumentNullException(nameof(patientModel));

            var model = patientModel as PatientModel;
            // Decided before the store assigns a key.
            bool isNew = patientModel.Key == 0;
            if (patientModel.Guid == Guid.Empty)
            {
                patientModel.Guid = Guid.NewGuid();
            }

            if (patientModel.EntryDate == default(DateTime))
            {
                patientModel.EntryDate = DateTime.Now;
            }

            if (model != null)
            {
                // Each Begin here is matched by exactly one Finalize or Cancel below.
                if (isNew) model.BeginCreate(); else model.BeginSave();
            }

            try
            {
                var dto = model != null ? model.Patient.Clone() : ToDto(patientModel);
                dto.PatientModified = DateTime.Now;
                // A null result is taken as the record stored as given, so a new patient keeps key
                // 0.
                var stored = PatientData.Save(dto) ?? dto;

                patientModel.Key = stored.Key;
                // A returned empty Guid does not overwrite the one set above.
                if (stored.Guid != Guid.Empty)
                {
                    patientModel.Guid = stored.Guid;
                }

                if (model != null)
                {
                    model.Patient.PatientModified = stored.PatientModified;
                    model.Patient.EntityModified = stored.EntityModified;
                }

                // Stored after the record, so a new patient already has its key and Guid. If the
                // photo fails, the model's save is cancelled although the record is already
                // stored.
                StorePatientImageIfChanged(patientModel, model);

                if (model != null)
                {
                    if (isNew) model.FinalizeCreate(); else model.FinalizeSave();
                }
            }
            catch
            {
                if (model != null)
                {
                    if (isNew) model.CancelCreate(); else model.CancelSave();
                }

                throw;
            }

            // Only PatientModel instances are cached. For other implementations, any cached model
            // of that Guid is dropped as out of date.
            if (model != null)
            {
                Remember(model);
            }
            else
            {
                Forget(patientModel.Guid);
            }

            // Published only after a successful save, and after caching.
            _eventAggregator?.GetEvent<PatientSavedEvent>().Publish(patientModel);
        }

        /// <summary>
        /// An edited stored patient is read again and only the values changed in the edit are written
        /// onto it; a new patient is created from all values. A patient needs a first and a last name
        /// and a birth date.
        /// </summary>
        public IPatientModel CreateOrUpdate(IPatientEditModel patientEditModel)
        {
            if (patientEditModel == null) throw new ArgumentNullException(nameof(patientEditModel));

            // Checked before anything is read or written, so an incomplete edit changes nothing.
            if (string.IsNullOrWhiteSpace(patientEditModel.FirstName.Get())
                || string.IsNullOrWhiteSpace(patientEditModel.LastName.Get())
                || !patientEditModel.BirthDate.Get().HasValue)
            {
                throw new InvalidOperationException("A patient needs a first name, a last name and a birth date.");
            }

            var storedGuid = (patientEditModel as PatientEditModel)?.PatientGuid ?? Guid.Empty;
            IPatientModel patient;
            if (storedGuid != Guid.Empty)
            {
                // Read afresh from the store, deleted included. Only the changed values are
                // written, so stored values the edit did not touch are kept.
                patient = GetPatientModel(storedGuid, false, true);
                ApplyEdit(patientEditModel, patient, true);
            }
            else
            {
                patient = CreatePatientModel(new PatientInfo(
                    patientEditModel.FirstName.Get().Trim(),
                    patientEditModel.LastName.Get().Trim(),
                    patientEditModel.BirthDate.Get(),
                    NormalizeCardId(patientEditModel.CardId.Get()),
                    patientEditModel.IsCardIdExternal.Get()));
                ApplyEdit(patientEditModel, patient, false);
            }

            SavePatientModel(patient);
            return patient;
        }

        public void DeletePatientModel(IPatientModel patientModel)
        {
            SetDeletionMark(patientModel, true);
        }

        public void UndeletePatientModel(IPatientModel patientModel)
        {
            SetDeletionMark(patientModel, false);
        }

        public IPatientModel UndeletePatient(IPatientModel patientModel)
        {
            UndeletePatientModel(patientModel);
            // Read from the store, since SetDeletionMark dropped the cache entry.
            return GetPatientModel(patientModel.Guid, false, true);
        }

        private void SetDeletionMark(IPatientModel patientModel, bool isDeleted)
        {
            if (patientModel == null) throw new ArgumentNullException(nameof(patientModel));

            // The mark is set on the record read afresh, so other unsaved changes of the model are
            // not stored with it.
            var dto = PatientData.GetByGuid(patientModel.Guid)
                      ?? throw new OwsElementNotFoundException($"The patient with guid={patientModel.Guid} cannot be found.");
            dto.IsDeleted = isDeleted;
            // Undeleting clears the deletion date.
            dto.DeletionDate = isDeleted ? DateTime.Now : (DateTime?)null;
            dto.PatientModified = DateTime.Now;
            var stored = PatientData.Save(dto) ?? dto;

            patientModel.IsDeleted = isDeleted;
            if (patientModel is PatientModel model)
            {
                model.Patient.DeletionDate = stored.DeletionDate;
                model.FinalizeSave();
            }

            // Dropped so the next read gets the stored state.
            Forget(patientModel.Guid);
            _eventAggregator?.GetEvent<PatientSavedEvent>().Publish(patientModel);
        }

        private void ApplyEdit(IPatientEditModel edit, IPatientModel patient, bool changedValuesOnly)
        {
            // In changed-only mode a value is written only if the edit changed it; otherwise every
            // value is written.
            bool Take<T>(IPatientEditModel.IEditableValue<T> value) => !changedValuesOnly || PatientEditModel.IsChanged(value);

            if (Take(edit.FirstName)) patient.FirstName = edit.FirstName.Get()?.Trim();
            if (Take(edit.LastName)) patient.LastName = edit.LastName.Get()?.Trim();
            if (Take(edit.BirthDate)) patient.BirthDate = edit.BirthDate.Get();
            if (Take(edit.CardId)) patient.CardId = NormalizeCardId(edit.CardId.Get());
            if (Take(edit.IsCardIdExternal)) patient.IsCardIdExternal = edit.IsCardIdExternal.Get();
            if (Take(edit.Gender)) patient.Sex = edit.Gender.Get();
            if (Take(edit.BirthPlace)) patient.Birthplace = edit.BirthPlace.Get();
            if (Take(edit.InsuranceNumber)) patient.InsuranceNumber = edit.InsuranceNumber.Get();

            if (Take(edit.AttendingDoctor))
            {
                var doctor = edit.AttendingDoctor.Get();
                if (doctor == null)
                {
                    patient.AttendingDoctorModel = null;
                }
                else
                {
                    // A user manager is needed only to set a doctor; clearing one works without
                    // it.
                    var userManager = _userManager() ?? throw new InvalidOperationException("No user manager is available to find the attending doctor.");
                    patient.AttendingDoctorModel = userManager.GetUserModel(doctor.Guid)
                                                   ?? throw new OwsElementNotFoundException($"The attending doctor with guid={doctor.Guid} cannot be found.");
                }
            }

            // The photo is written only when it was changed, so an unchanged one is not stored again.
            if (Take(edit.PatientImage) && (changedValuesOnly || edit.PatientImage.Get() != null))
            {
                // In an edit, a photo changed to null is written too. A new patient never gets a
                // null photo written.
                patient.PatientImage = edit.PatientImage.Get();
            }
        }

        private void StorePatientImageIfChanged(IPatientModel patientModel, PatientModel model)
        {
            // A PatientModel with an unchanged photo stores nothing. Other models track no change,
            // so a non-null photo is stored on every save.
            if (model != null && !model.IsPatientImageChanged)
            {
                return;
            }

            var image = model != null ? model.GetPatientImage() : patientModel.PatientImage;
            if (model == null && image == null)
            {
                return;
            }

            var storage = _patientStorageService();
            // Without a storage service nothing is stored, and AcceptPatientImageStored is not
            // called.
            if (storage == null)
            {
                return;
            }

            // ToArray copies the whole buffer whatever the stream position, and the storage gets
            // its own stream. Null stands for a removed photo.
            var copy = image != null ? new MemoryStream(image.ToArray()) : null;
            Guid patientGuid = patientModel.Guid;
            // Started on the thread pool and waited for, so the wait does not depend on the
            // caller's synchronization context. GetResult rethrows the original exception.
            Task.Run(() => storage.SavePatientImageAsync(patientGuid, copy, CancellationToken.None)).GetAwaiter().GetResult();
            model?.AcceptPatientImageStored();
            _eventAggregator?.GetEvent<PatientImageChangedEvent>().Publish(new PatientImageChangedEventArgs(patientGuid));
        }

        #endregion

        #region Locks

        /// <summary>
        /// Takes a read lock on the patient; without a locker (no lock service) nothing is locked.
        /// </summary>
        public void ReadLockPatient(Guid patientGuid)
        {
            var locker = _locker();
            if (locker == null)
            {
                return;
            }

            // Recorded only after the lock is granted, so a failed request is never released
            // later.
            locker.AcquireOrEscalateLocks(new[] { new KeyValuePair<Guid, LockLevel>(patientGuid, LockLevel.Read) });
            lock (_sync)
            {
                _lockedPatients.Add(patientGuid);
            }
        }

        /// <summary>
        /// Releases the lock taken through <see cref="ReadLockPatient"/>; a patient not locked here is left as it is.
        /// </summary>
        public void ReleasePatient(Guid patientGuid)
        {
            lock (_sync)
            {
                // Locking a patient twice records it once, so one release ends it. A second
                // release does nothing.
                if (!_lockedPatients.Remove(patientGuid))
                {
                    return;
                }
            }

            // Removed from the set before the locker is called. Without a locker nothing is
            // released.
            _locker()?.ReduceOrReleaseLocks(new[] { new KeyValuePair<Guid, LockLevel>(patientGuid, LockLevel.None) });
        }

        #endregion

        #region Helpers

        private PatientModel CreateModel(PatientDto dto)
        {
            // Users and photos are reached through these functions, so the model needs no services
            // of its own.
            return new PatientModel(dto, FindUser, LoadPatientImage);
        }

        private PatientEditModel CreateEditModel()
        {
            return new PatientEditModel(user => _userManager()?.GetEditModel(user));
        }

        private IPatientModel Remember(IPatientModel patient)
        {
            // Models of other types, and unstored ones with an empty Guid, are never cached.
            if (patient is PatientModel && patient.Guid != Guid.Empty)
            {
                lock (_sync)
                {
                    _cache[patient.Guid] = patient;
                }
            }

            return patient;
        }

        private void Forget(Guid patientGuid)
        {
            lock (_sync)
            {
                _cache.Remove(patientGuid);
            }
        }

        private IUserModel FindUser(int userKey)
        {
            // Matched by key across all users; null without a user manager.
            return _userManager()?.GetAllUsers()?.FirstOrDefault(user => user != null && user.Key == userKey);
        }

        private MemoryStream LoadPatientImage(Guid patientGuid)
        {
            var storage = _patientStorageService();
            if (storage == null)
            {
                return null;
            }

            return Task.Run(async () =>
            {
                // The loaded stream is copied into memory and then disposed, so the caller gets a
                // stream of its own.
                using (var stream = await storage.TryLoadPatientImageAsync(patientGuid, CancellationToken.None).ConfigureAwait(false))
                {
                    if (stream == null)
                    {
                        return null;
                    }

                    var image = new MemoryStream();
                    await stream.CopyToAsync(image).ConfigureAwait(false);
                    // Rewound so readers start at the first byte.
                    image.Position = 0;
                    return image;
                }
            }).GetAwaiter().GetResult();
        }

        private static string NormalizeCardId(string cardId)
        {
            // An empty card id is stored as null, so no record ends up with an empty id.
            return string.IsNullOrWhiteSpace(cardId) ? null : cardId.Trim();
        }

        private static PatientDto ToDto(IPatientModel patient)
        {
            // A set doctor model's key takes precedence over the stored AttendingDoctorId.
            return new PatientDto
            {
                Key = patient.Key,
                Guid = patient.Guid,
                IsDeleted = patient.IsDeleted,
                FirstName = patient.FirstName,
                LastName = patient.LastName,
                BirthDate = patient.BirthDate,
                Birthplace = patient.Birthplace,
                Sex = patient.Sex,
                CardId = patient.CardId,
                IsCardIdExternal = patient.IsCardIdExternal,
                InsuranceNumber = patient.InsuranceNumber,
                EntryDate = patient.EntryDate,
                LatestMediaDate = patient.LatestMediaDate,
                AttendingDoctorId = patient.AttendingDoctorModel?.Key ?? patient.AttendingDoctorId,
                PicturePath = patient.PicturePath
            };
        }

        private sealed class CloseProtection : IDisposable
        {
            private readonly PatientManager _owner;

            public CloseProtection(PatientManager owner, string reason)
            {
                _owner = owner;
                // A null reason is kept as an empty string.
                Reason = reason ?? string.Empty;
            }

            public string Reason { get; }

            public void Dispose()
            {
                // Dispose may run on any thread, so it takes the manager's lock.
                lock (_owner._sync)
                {
                    _owner._closeProtections.Remove(this);
                }
            }
        }

        #endregion
    }
}
