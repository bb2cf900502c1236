using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Business.FindingManagement
{
    /// <summary>
    /// Finds the findings of media through the finding data service (findings marked deleted are left out) and
    /// stores findings through the data services' store of finding records. A medium is named by its database id;
    /// a medium model that is no <see cref="IMediaBaseModel"/> is looked up by its guid.
    /// </summary>
    public class FindingManager : IFindingManager
    {
        /// <summary>
        /// The findings are read in pages of this size.
        /// </summary>
        internal const int PageSize = 100;

        private readonly Func<IFindingDataService> _findingDataService;
        private readonly Func<IDataServiceBase<FindingDto>> _findingStore;
        private readonly Func<IMediaBaseDataService> _mediaBaseDataService;
        private readonly Func<IUserManager> _userManager;
        private readonly Func<ILocker> _locker;
        private readonly object _readLocksSync = new object();
        /// <summary>
        /// Maps a finding's guid to the read lock held for it, with at most one lock per guid. It
        /// is only read or changed under _readLocksSync.
        /// </summary>
        private readonly Dictionary<Guid, ILockContainer> _readLocks = new Dictionary<Guid, ILockContainer>();

        /// <param name="findingDataService">Reads the findings.</param>
        /// <param name="findingStore">Stores the findings; null: saving is not possible.</param>
        /// <param name="mediaBaseDataService">Finds media by guid; null: only media models with their id are known.</param>
        /// <param name="userManager">Finds the responsible doctors; null: read findings have none.</param>
        public FindingManager(IFindingDataService findingDataService, IDataServiceBase<FindingDto> findingStore = null,
            IMediaBaseDataService mediaBaseDataService = null, IUserManager userManager = null, ILocker locker = null)
            : this(() => findingDataService, () => findingStore, () => mediaBaseDataService, () => userManager, () => locker)
        {
            // The chained constructor receives a lambda, which is never null, so a null service is
            // caught only by this check.
            if (findingDataService == null) throw new ArgumentNullException(nameof(findingDataService));
        }

        /// <summary>
        /// Takes the services through functions called on each use, so the manager can be built before the data
        /// services are registered. All but the finding data service function may return null.
        /// </summary>
        internal FindingManager(Func<IFindingDataService> findingDataService, Func<IDataServiceBase<FindingDto>> findingStore,
            Func<IMediaBaseDataService> mediaBaseDataService, Func<IUserManager> userManager, Func<ILocker> locker = null)
        {
            // Missing functions are replaced by ones that return null, so later code checks only
            // the service, never the function.
            _locker = locker ?? (() => null);
            _findingDataService = findingDataService ?? throw new ArgumentNullException(nameof(findingDataService));
            _findingStore = findingStore ?? (() => null);
            _mediaBaseDataService = mediaBaseDataService ?? (() => null);
            _userManager = userManager ?? (() => null);
        }

        /// <summary>
        /// The service is resolved on every access. This throws if the function returns null at
        /// that moment.
        /// </summary>
        private IFindingDataService FindingData =>
            _findingDataService() ?? throw new InvalidOperationException("No finding data service is available.");

        public bool HasFinding(int mediaId)
        {
            // Ids of 0 or below name no stored medium, so these calls answer without asking the
            // data service.
            if (mediaId <= 0)
            {
                return false;
            }

            // Only the first page is read, with a page size of 1.
            return (FindingData.GetAllFindingsByMediaId(mediaId, 1, 0, false) ?? new List<FindingDto>())
                .Any(finding => finding != null && !finding.IsDeleted);
        }

        public Task<int> CountFindingsAsync(int mediaId, CancellationToken cancellationToken = default)
        {
            if (mediaId <= 0)
            {
                return Task.FromResult(0);
            }

            // The pages are read on a thread-pool thread. The token is checked before each page,
            // and a token already cancelled gives a cancelled task.
            return Task.Run(() => ReadFindingsOfMedia(mediaId, cancellationToken).Count, cancellationToken);
        }

        /// <summary>
        /// Stores the findings, each for the stored medium it is written for, with the patient of that medium. All
        /// findings are checked before the first is stored: one without a stored medium stores none.
        /// </summary>
        public void SaveFindings(IEnumerable<IFindingModel> findingModels)
        {
            if (findingModels == null)
            {
                throw new ArgumentNullException(nameof(findingModels));
            }

            // Null entries are skipped. An empty input returns before a store is needed.
            var findings = findingModels.Where(finding => finding != null).ToList();
            if (findings.Count == 0)
            {
                return;
            }

            var store = _findingStore() ?? throw new InvalidOperationException("No store of findings is available.");

            // ToList runs CreateRecord for every finding before the first Save. Merging this into
            // the save loop would store some findings before a later one throws.
            var records = findings.Select(finding => Tuple.Create(finding, CreateRecord(finding))).ToList();
            foreach (var record in records)
            {
                // When Save returns null, the record as sent is used, so a new finding keeps key
                // 0.
                var stored = store.Save(record.Item2) ?? record.Item2;
                // Only FindingModel instances receive the stored key and guid. Other IFindingModel
                // implementations are left unchanged.
                if (record.Item1 is FindingModel findingModel)
                {
                    findingModel.Key = stored.Key;
                    // A guid created in CreateRecord reaches the model only when the store returns
                    // it.
                    if (stored.Guid != Guid.Empty)
                    {
                        findingModel.Guid = stored.Guid;
                    }
                }
            }
        }

        public IEnumerable<IFindingModel> GetFindingsOfMedia(IIdentifyable media)
        {
            // GetMediaId gives 0 for a null or unknown medium, which yields an empty list.
            var mediaId = GetMediaId(media);
            if (mediaId <= 0)
            {
                return new List<IFindingModel>();
            }

            var findings = ReadFindingsOfMedia(mediaId, CancellationToken.None);
            if (findings.Count == 0)
            {
                return new List<IFindingModel>();
            }

            var doctorsByKey = GetDoctorsByKey(findings);
            // Findings are sorted by creation time. OrderBy is stable, so findings with equal
            // timestamps keep the order they were read in.
            return findings
                .OrderBy(finding => finding.CreationTimeStamp)
                .Select(finding => (IFindingModel)CreateModel(finding, media, doctorsByKey))
                .ToList();
        }

        public void DeleteFinding(IFindingModel findingModel)
        {
            if (findingModel == null)
            {
                throw new ArgumentNullException(nameof(findingModel));
            }

            // Only a FindingModel with a key above 0 is in the store. Anything else returns
            // without a store.
            var key = (findingModel as FindingModel)?.Key ?? 0;
            if (key <= 0)
            {
                return;
            }

            var store = _findingStore() ?? throw new InvalidOperationException("No store of findings is available.");
            // The key is reset only after Delete returns, so a later SaveFindings sends the
            // finding as new. If Delete throws, the key stays.
            store.Delete(key);
            ((FindingModel)findingModel).Key = 0;
        }

        public void ReadLockFinding(IFindingModel findingModel) => ReadLockFindings(new[] { findingModel });

        /// <summary>
        /// Without a locker (a host that runs without the lock service) nothing is locked.
        /// </summary>
        public void ReadLockFindings(IEnumerable<IFindingModel> findingModels)
        {
            if (findingModels == null)
            {
                throw new ArgumentNullException(nameof(findingModels));
            }

            var locker = _locker();
            if (locker == null)
            {
                return;
            }

            // The locker is called while _readLocksSync is held, so concurrent lock and release
            // calls wait for the whole batch.
            lock (_readLocksSync)
            {
                var acquired = new List<KeyValuePair<Guid, ILockContainer>>();
                try
                {
                    foreach (var finding in findingModels.Where(finding => finding != null))
                    {
                        // A guid already held, or already seen earlier in this batch, is locked
                        // only once.
                        if (_readLocks.ContainsKey(finding.Guid) || acquired.Any(entry => entry.Key == finding.Guid))
                        {
                            continue;
                        }

                        // The patient guid is null when the medium is no IMediaBaseModel, or when
                        // it has no root node or patient.
                        var patientGuid = (finding.AssociatedMediaBaseModel as IMediaBaseModel)?.RootNode?.Patient?.Guid;
                        var container = locker.Acquire(new LockRequest(finding.Guid, LockLevel.Read, LockType.Read, patientGuid));
                        acquired.Add(new KeyValuePair<Guid, ILockContainer>(finding.Guid, container));
                    }
                }
                catch
                {
                    // If any Acquire throws, every lock taken in this call is released and none is
                    // recorded.
                    foreach (var entry in acquired)
                    {
                        entry.Value?.Dispose();
                    }

                    throw;
                }

                // Locks are recorded only once the whole batch has been acquired.
                foreach (var entry in acquired)
                {
                    _readLocks[entry.Key] = entry.Value;
                }
            }
        }

        public void ReleaseFinding(IFindingModel findingModel) => ReleaseFindings(new[] { findingModel });

        public void ReleaseFindings(IEnumerable<IFindingModel> findingModels)
        {
            if (findingModels == null)
            {
                // A null input is ignored here, while ReadLockFindings throws on it.
                return;
            }

            var containers = new List<ILockContainer>();
            lock (_readLocksSync)
            {
                foreach (var finding in findingModels.Where(finding => finding != null).ToList())
                {
                    if (_readLocks.TryGetValue(finding.Guid, out var container))
                    {
                        _readLocks.Remove(finding.Guid);
                        containers.Add(container);
                    }
                }
            }

            // Containers are disposed after the sync lock is left, so a slow dispose does not hold
            // up other lock calls.
            foreach (var container in containers)
            {
                container?.Dispose();
            }
        }

        /// <summary>
        /// All not deleted findings of the medium, read page by page until a page is not full.
        /// </summary>
        private List<FindingDto> ReadFindingsOfMedia(int mediaId, CancellationToken cancellationToken)
        {
            var findings = new List<FindingDto>();
            // For example, 250 findings give pages of 100, 100 and 50, and the loop stops after
            // the third. With exactly 200 findings, an empty third page ends it. A null page
            // counts as empty. The page's full count is tested, so deleted findings still fill a
            // page.
            for (var pageIndex = 0; ; pageIndex++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var page = FindingData.GetAllFindingsByMediaId(mediaId, PageSize, pageIndex, false) ?? new List<FindingDto>();
                findings.AddRange(page.Where(finding => finding != null && !finding.IsDeleted));
                if (page.Count < PageSize)
                {
                    return findings;
                }
            }
        }

        private int GetMediaId(IIdentifyable media)
        {
            switch (media)
            {
                case null:
                    return 0;
                // A medium model with an id above 0 is used as it is. Any other model, including
                // an IMediaBaseModel with id 0, is looked up by guid.
                case IMediaBaseModel mediaBaseModel when mediaBaseModel.Id > 0:
                    return mediaBaseModel.Id;
            }

            var mediaBaseDataService = _mediaBaseDataService();
            if (mediaBaseDataService == null || media.Guid == Guid.Empty)
            {
                return 0;
            }

            return mediaBaseDataService.GetByGuid(media.Guid)?.Key ?? 0;
        }

        private FindingDto CreateRecord(IFindingModel finding)
        {
            var mediaId = GetMediaId(finding.AssociatedMediaBaseModel);
            if (mediaId <= 0)
            {
                throw new InvalidOperationException(
                    $"The finding {finding.Guid} cannot be stored: it is written for no stored medium.");
            }

            // The patient comes from the model's root node first, then from the stored medium's
            // PatientKey. It is 0 when neither gives one.
            var patientId = (finding.AssociatedMediaBaseModel as IMediaBaseModel)?.RootNode?.Patient?.Key ?? 0;
            if (patientId <= 0)
            {
                patientId = _mediaBaseDataService()?.GetByKey(mediaId)?.PatientKey ?? 0;
            }

            // A finding without a guid gets a new one here. A model that is no FindingModel is
            // sent with key 0.
            return new FindingDto
            {
                Key = (finding as FindingModel)?.Key ?? 0,
                Guid = finding.Guid == Guid.Empty ? Guid.NewGuid() : finding.Guid,
                PatientId = patientId,
                AssociatedMediaId = mediaId,
                Title = finding.Title,
                Description = finding.Description,
                AnatomicRegions = finding.ClassicRegions.ToFdiCsv(),
                CreationTimeStamp = finding.CreationTimeStamp,
                ResponsibleDoctorId = finding.ResponsibleDoctor?.Key ?? 0,
            };
        }

        private IDictionary<int, IUserModel> GetDoctorsByKey(IEnumerable<FindingDto> findings)
        {
            var userManager = _userManager();
            // Users are read only if some finding names a doctor, and then all users are read once
            // rather than once per finding.
            if (userManager == null || findings.All(finding => finding.ResponsibleDoctorId <= 0))
            {
                return new Dictionary<int, IUserModel>();
            }

            // Users sharing a key keep the first, so ToDictionary does not throw on duplicates.
            return (userManager.GetAllUsers() ?? Enumerable.Empty<IUserModel>())
                .Where(user => user != null)
                .GroupBy(user => user.Key)
                .ToDictionary(group => group.Key, group => group.First());
        }

        private static FindingModel CreateModel(FindingDto finding, IIdentifyable media, IDictionary<int, IUserModel> doctorsByKey)
        {
            var model = new FindingModel(finding.Guid)
            {
                Key = finding.Key,
                Title = finding.Title,
                Description = finding.Description,
                CreationTimeStamp = finding.CreationTimeStamp,
                AssociatedMediaBaseModel = media,
            };
            model.SetAnatomicRegion(finding.AnatomicRegions);
            // A doctor id of 0, or one with no matching user, leaves ResponsibleDoctor unset.
            if (doctorsByKey.TryGetValue(finding.ResponsibleDoctorId, out var doctor))
            {
                model.ResponsibleDoctor = doctor;
            }

            return model;
        }
    }
}
