using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.MediaManagement.Media
{
    /// <summary>
    /// Gives access to the media models of the stored media trees. A medium is read with its whole tree
    /// (every record stored under its root): the models are made by the media factory for the records'
    /// descriptors, take the records' guids, read their records, are hung under their parents and the
    /// root is given its patient. The models are kept until their trees are invalidated. Deleting,
    /// restoring and hiding change the stored records of a tree.
    /// </summary>
    public class MediaManager : IMediaManagerInternal
    {
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly Func<IMediaFactory> _mediaFactory;
        private readonly Func<IPatientManager> _patientManager;
        private readonly Func<IOrderDataService> _orderDataService;
        private readonly Func<IViewsetQueryService> _viewsetQueryService;
        private readonly ILogger _logger;
        private readonly object _cacheLock = new object();
        private readonly Dictionary<Guid, IMediaBaseModel> _cache = new Dictionary<Guid, IMediaBaseModel>();

        public MediaManager(IMediaBaseDataService mediaBaseDataService, Func<IMediaFactory> mediaFactory, Func<IPatientManager> patientManager,
            Func<IOrderDataService> orderDataService, Func<IViewsetQueryService> viewsetQueryService, ILoggerService loggerService)
        {
            _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
            _mediaFactory = mediaFactory ?? throw new ArgumentNullException(nameof(mediaFactory));
            _patientManager = patientManager ?? throw new ArgumentNullException(nameof(patientManager));
            _orderDataService = orderDataService ?? throw new ArgumentNullException(nameof(orderDataService));
            _viewsetQueryService = viewsetQueryService ?? throw new ArgumentNullException(nameof(viewsetQueryService));
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            _logger = loggerService.GetLogger(typeof(MediaManager));
        }

        /// <summary>
        /// The model of the stored medium; throws a <see cref="MissingMbmException"/> when none is stored
        /// and an <see cref="InvalidCastException"/> when it is no <typeparamref name="T"/>.
        /// </summary>
        public T GetMediaModel<T>(Guid guid) where T : class, IMediaBaseModel
        {
            lock (_cacheLock)
            {
                if (!_cache.TryGetValue(guid, out var model))
                {
                    var record = _mediaBaseDataService.GetByGuid(guid) ?? throw new MissingMbmException($"There is no medium stored with Guid '{guid}'.");
                    model = BuildTree(record);
                }

                return As<T>(model);
            }
        }

        public T GetMediaModel<T>(int key) where T : class, IMediaBaseModel
        {
            lock (_cacheLock)
            {
                var model = _cache.Values.FirstOrDefault(cached => cached.Id == key);
                if (model == null)
                {
                    var record = _mediaBaseDataService.GetByKey(key) ?? throw new MissingMbmException($"There is no medium stored with key {key}.");
                    model = _cache.TryGetValue(record.Guid, out var cached) ? cached : BuildTree(record);
                }

                return As<T>(model);
            }
        }

        /// <summary>Whether a medium of the guid is stored (deleted or not).</summary>
        public bool DoesMediumExist(Guid guid)
        {
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(guid))
                {
                    return true;
                }
            }

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.Guid), guid, QueryOperator.Equal);
            return _mediaBaseDataService.DoesMediumExist(query);
        }

        public bool DoesMediumExist(int key)
        {
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.Key), key, QueryOperator.Equal);
            return _mediaBaseDataService.DoesMediumExist(query);
        }

        /// <summary>
        /// Loads the data of the medium's tree (the root and every node below it that is not loaded yet
        /// and not outsourced); returns the medium.
        /// </summary>
        public IMediaBaseModel LoadTree(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel == null)
            {
                throw new ArgumentNullException(nameof(mediaBaseModel));
            }

            var root = (IMediaBaseModel)mediaBaseModel.RootNode ?? mediaBaseModel;
            foreach (var node in root.GetSelfAndAllChildrenModels().ToList())
            {
                if (!node.IsLoaded && !node.IsOutsourced)
                {
                    node.Load();
                }
            }

            return mediaBaseModel;
        }

        /// <summary>Forgets the models of the trees of the media, so they are read again when next asked for.</summary>
        public void InvalidateCache(IEnumerable<Guid> mediaGuids)
        {
            if (mediaGuids == null)
            {
                return;
            }

            lock (_cacheLock)
            {
                foreach (var guid in mediaGuids.ToList())
                {
                    if (!_cache.TryGetValue(guid, out var model))
                    {
                        continue;
                    }

                    var root = (IMediaBaseModel)model.RootNode ?? model;
                    foreach (var node in root.GetSelfAndAllChildrenModels().ToList())
                    {
                        _cache.Remove(node.Guid);
                    }

                    _cache.Remove(guid);
                }
            }
        }

        /// <summary>
        /// The roots that move together with the root: for a member of a viewset the viewset scan and the
        /// roots of all images of the viewset, else the root alone. The given root is always first.
        /// </summary>
        public IList<IMediaBaseModelRoot> GetAllRelevantViewsetRoots(IMediaBaseModelRoot mediaRoot)
        {
            if (mediaRoot == null)
            {
                throw new ArgumentNullException(nameof(mediaRoot));
            }

            var roots = new List<IMediaBaseModelRoot> { mediaRoot };
            foreach (var guid in _viewsetQueryService().GetAllScanModelAndImageGuidsFromViewset(mediaRoot))
            {
                if (guid == mediaRoot.Guid || roots.Any(root => root.Guid == guid))
                {
                    continue;
                }

                var model = GetMediaModel<IMediaBaseModel>(guid);
                var root = model.RootNode ?? model as IMediaBaseModelRoot;
                if (root != null && roots.All(known => known.Guid != root.Guid))
                {
                    roots.Add(root);
                }
            }

            return roots;
        }

        /// <summary>
        /// Assigns the trees of the root and of the related roots (by default those of its viewset) to the
        /// target patient. False when the move failed (the cause is logged); a failed lock is passed on as
        /// <see cref="LockException"/>.
        /// </summary>
        public bool MoveMedia(IMediaBaseModelRoot mediaRoot, IPatientModel targetPatient, IList<IMediaBaseModelRoot> relatedRoots = null)
        {
            if (mediaRoot == null)
            {
                throw new ArgumentNullException(nameof(mediaRoot));
            }

            if (targetPatient == null)
            {
                throw new ArgumentNullException(nameof(targetPatient));
            }

            if (targetPatient.Key <= 0)
            {
                throw new ArgumentException("Media can only be moved to a stored patient.", nameof(targetPatient));
            }

            var roots = (relatedRoots ?? GetAllRelevantViewsetRoots(mediaRoot)).Where(root => root != null).ToList();
            if (roots.All(root => root.Guid != mediaRoot.Guid))
            {
                roots.Insert(0, mediaRoot);
            }

            try
            {
                foreach (var root in roots)
                {
                    foreach (var record in MediaBaseRecords.GetTree(_mediaBaseDataService, root.Guid).Where(record => record.PatientKey != targetPatient.Key))
                    {
                        record.PatientKey = targetPatient.Key;
                        _mediaBaseDataService.Save(record);
                    }

                    root.SetPatient(targetPatient);
                    foreach (var node in root.GetSelfAndAllChildrenModels().ToList())
                    {
                        node.RefreshMediaBaseMetadata();
                    }
                }

                return true;
            }
            catch (LockException)
            {
                throw;
            }
            catch (Exception exception)
            {
                _logger.Error($"The media of the root with Guid '{mediaRoot.Guid}' could not be moved to the patient with Guid '{targetPatient.Guid}'.", exception);
                return false;
            }
        }

        /// <summary>Whether the patient has a medium (not deleted) imported from data of that hash.</summary>
        public bool PatientHasMedia(IPatientModel patient, string importHash)
        {
            if (patient == null || patient.Key <= 0 || string.IsNullOrEmpty(importHash))
            {
                return false;
            }

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patient.Key, QueryOperator.Equal);
            query.AddQueryEntry(nameof(MediaBaseDto.ImportHash), importHash, QueryOperator.Equal);
            query.AddQueryEntry(nameof(MediaBaseDto.IsDeleted), false, QueryOperator.Equal);
            return _mediaBaseDataService.DoesMediumExist(query);
        }

        /// <summary>The medium acquired for the order (the root of the order's media), or null.</summary>
        public IMediaBaseModel GetMediaModelFromOrder(IOrderModel orderModel)
        {
            if (orderModel == null)
            {
                return null;
            }

            var orderKey = MediaBaseRecords.OrderKeyOf(orderModel, _orderDataService());
            if (!orderKey.HasValue)
            {
                return null;
            }

            var record = MediaBaseRecords.MediaOfOrder(_mediaBaseDataService, orderKey.Value)
                .OrderBy(dto => MediaBaseRecords.IsRoot(dto) ? 0 : 1)
                .FirstOrDefault();
            return record == null ? null : GetMediaModel<IMediaBaseModel>(record.Guid);
        }

        /// <summary>The scan acquired for the order of that key, or null.</summary>
        public IScanModel TryGetMediaByOrderId(int orderId)
        {
            var record = MediaBaseRecords.MediaOfOrder(_mediaBaseDataService, orderId).FirstOrDefault(dto => dto.Descriptor?.Category == MediaCategory.Scan);
            return record == null ? null : GetMediaModel<IScanModel>(record.Guid);
        }

        public IEnumerable<Guid> GetGuidsByKeys(IEnumerable<int> mediaKeys)
        {
            var keys = (mediaKeys ?? Enumerable.Empty<int>()).Distinct().ToList();
            if (!keys.Any())
            {
                return new List<Guid>();
            }

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.Key), keys, QueryOperator.InList);
            return (_mediaBaseDataService.GetGuids(query) ?? Enumerable.Empty<Guid>()).ToList();
        }

        /// <summary>Marks the medium and every node below it for deletion; gives the guids of those newly marked.</summary>
        public void DeleteMedia(IMediaBaseModel mediaBaseModel, out IReadOnlyCollection<Guid> deletedGuids)
        {
            deletedGuids = ChangeRecords(mediaBaseModel, false, record => !record.IsDeleted,
                record => MediaBaseRecords.RunSynchronously(token => _mediaBaseDataService.AddDeletionTagAsync(record.Key, token)));
        }

        /// <summary>
        /// Takes the deletion mark from the medium, the nodes below it and the nodes above it (so the medium
        /// can be reached again); gives the guids of those restored.
        /// </summary>
        public void RestoreMedia(IMediaBaseModel mediaBaseModel, out IReadOnlyCollection<Guid> restoredGuids)
        {
            restoredGuids = ChangeRecords(mediaBaseModel, true, record => record.IsDeleted,
                record => _mediaBaseDataService.RemoveDeletionTag(record.Key));
        }

        /// <summary>Hides the medium and every node below it; gives the guids of those newly hidden.</summary>
        public void HideMedia(IMediaBaseModel mediaBaseModel, out IReadOnlyCollection<Guid> hiddenGuids)
        {
            hiddenGuids = ChangeRecords(mediaBaseModel, false, record => !record.IsHidden, record =>
            {
                record.IsHidden = true;
                _mediaBaseDataService.Save(record);
            });
        }

        /// <summary>Shows the medium, the nodes below it and the nodes above it again; gives the guids of those shown again.</summary>
        public void UnHideMedia(IMediaBaseModel mediaBaseModel, out IReadOnlyCollection<Guid> unhiddenGuids)
        {
            unhiddenGuids = ChangeRecords(mediaBaseModel, true, record => record.IsHidden, record =>
            {
                record.IsHidden = false;
                _mediaBaseDataService.Save(record);
            });
        }

        /// <summary>
        /// Changes the stored records of the medium and the nodes below it (with the nodes above it when
        /// <paramref name="withAncestors"/>) that need the change, then lets the given models read their
        /// records again and forgets the cached trees, so every model handed out later shows the change.
        /// </summary>
        private IReadOnlyCollection<Guid> ChangeRecords(IMediaBaseModel mediaBaseModel, bool withAncestors, Func<MediaBaseDto, bool> needsChange, Action<MediaBaseDto> change)
        {
            if (mediaBaseModel == null)
            {
                throw new ArgumentNullException(nameof(mediaBaseModel));
            }

            var record = _mediaBaseDataService.GetByGuid(mediaBaseModel.Guid)
                         ?? throw new MissingMbmException($"There is no medium stored with Guid '{mediaBaseModel.Guid}'.");
            var tree = MediaBaseRecords.GetTree(_mediaBaseDataService, MediaBaseRecords.RootGuidOf(record));
            if (tree.All(dto => dto.Guid != record.Guid))
            {
                tree.Add(record);
            }

            var scope = MediaBaseRecords.SelfAndDescendants(tree, record.Guid);
            if (withAncestors)
            {
                scope.AddRange(MediaBaseRecords.Ancestors(tree, record.Guid));
            }

            var changed = new List<Guid>();
            foreach (var dto in scope.Where(needsChange))
            {
                change(dto);
                changed.Add(dto.Guid);
            }

            if (changed.Any())
            {
                var root = (IMediaBaseModel)mediaBaseModel.RootNode ?? mediaBaseModel;
                foreach (var node in root.GetSelfAndAllChildrenModels().Where(node => changed.Contains(node.Guid)).ToList())
                {
                    node.RefreshMediaBaseMetadata();
                }

                InvalidateCache(changed);
            }

            return changed.AsReadOnly();
        }

        /// <summary>
        /// Makes the models of the record's tree, links them and keeps them; returns the record's model.
        /// </summary>
        private IMediaBaseModel BuildTree(MediaBaseDto record)
        {
            var rootGuid = MediaBaseRecords.RootGuidOf(record);
            var tree = MediaBaseRecords.GetTree(_mediaBaseDataService, rootGuid);
            if (tree.All(dto => dto.Guid != record.Guid))
            {
                tree.Add(record);
            }

            var models = new Dictionary<Guid, IMediaBaseModel>();
            foreach (var dto in tree)
            {
                models[dto.Guid] = CreateModel(dto);
            }

            foreach (var dto in tree.Where(dto => !MediaBaseRecords.IsRoot(dto)))
            {
                if (models.TryGetValue(dto.Parent.Value, out var parent))
                {
                    parent.AddChild(models[dto.Guid]);
                }
            }

            var rootRecord = tree.FirstOrDefault(dto => dto.Guid == rootGuid);
            if (rootRecord?.PatientKey != null && models.TryGetValue(rootGuid, out var rootModel) && rootModel is IMediaBaseModelRoot root)
            {
                root.SetPatient(_patientManager().GetPatientModel(rootRecord.PatientKey.Value));
            }

            foreach (var pair in models)
            {
                _cache[pair.Key] = pair.Value;
            }

            return models[record.Guid];
        }

        /// <summary>A model made by the media factory for the record's descriptor that has read the record.</summary>
        private IMediaBaseModel CreateModel(MediaBaseDto record)
        {
            var logicalName = record.Descriptor?.LogicalName;
            if (string.IsNullOrWhiteSpace(logicalName))
            {
                throw new MissingMbmException($"The medium with Guid '{record.Guid}' names no media descriptor.");
            }

            var model = _mediaFactory().CreateMediaModel<IMediaBaseModel>(logicalName)
                        ?? throw new MissingMbmException($"No media model can be made for the descriptor '{logicalName}' of the medium with Guid '{record.Guid}'.");
            if (model is IMediaBaseModelInternal internalModel)
            {
                internalModel.Guid = record.Guid;
            }
            else if (model.Guid != record.Guid)
            {
                throw new InvalidOperationException($"The media model made for the descriptor '{logicalName}' cannot take the Guid '{record.Guid}' of its record.");
            }

            model.RefreshMediaBaseMetadata();
            return model;
        }

        private static T As<T>(IMediaBaseModel model) where T : class, IMediaBaseModel
        {
            return model as T ?? throw new InvalidCastException($"The medium with Guid '{model.Guid}' is a '{model.GetType().FullName}', not a '{typeof(T).FullName}'.");
        }
    }
}
