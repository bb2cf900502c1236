using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// The base of the media models: a node of a media tree backed by its stored record
    /// (<see cref="MediaBase"/>, read and written through <see cref="IMediaBaseDataService"/>) and by
    /// its binary data, read by the loader and written by the saver of its file type (found through the
    /// <see cref="ILoaderSaverLocator"/>) from and to the chunk store. A new model has a new record
    /// that is stored by <see cref="Update"/> or by saving its tree; the media manager gives a model
    /// the guid of a stored record and lets it read the record (<see cref="RefreshMediaBaseMetadata"/>).
    /// The topmost node of a tree is its root: it carries the patient of the tree and saves the tree.
    /// </summary>
    public abstract class MediaBaseModel : IMediaBaseModelInternal, IMediaBaseModelRoot, INewMediaBaseModel
    {
        /// <summary>The longest side of a preview image, in pixels.</summary>
        protected const int PreviewSize = 150;

        private readonly List<IMediaBaseModel> _children = new List<IMediaBaseModel>();
        private readonly object _childrenLock = new object();
        private IMediaBaseDataService _mediaBaseDataService;
        private IChunkService _chunkService;
        private IMediaBaseDescriptorModel _mediaDescriptor;
        private BitmapSource _previewImage;
        private bool _previewImageRead;
        private bool _previewImageChanged;
        private IOrderModel _order;
        private bool _isLoaded;
        private int _pinCount;
        private bool? _hasFinding;
        private bool _isReadingData;
        private IPatientModel _patient;
        private string _noPatientStoragePath;

        protected MediaBaseModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
        {
            Container = container ?? throw new ArgumentNullException(nameof(container));
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            Logger = loggerService.GetLogger(GetType());
            Locker = locker;
            LoaderSaverLocator = loaderSaverLocator;
            OrderManager = orderManagementFacade;
            MediaBaseDescriptorFactory = mediaBaseDescriptorFactoryInternal;
            NamespaceRepository = namespaceRepository;
            RenderService = renderService;
            FindingDataService = findingDataService;
            MixinContainer = new MixinContainer(this);
            MediaBase = new MediaBaseDto
            {
                Guid = System.Guid.NewGuid(),
                CreationTimeStamp = DateTime.Now,
                InsertionTimeStamp = DateTime.Now,
                State = MediaState.Active,
                IsChoosable = true,
                WasCreatedOnSite = true
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action Updated;

        protected IOwsContainer Container { get; }

        protected ILogger Logger { get; }

        protected ILocker Locker { get; }

        protected ILoaderSaverLocator LoaderSaverLocator { get; }

        protected IOrderManager OrderManager { get; }

        protected IMediaBaseDescriptorFactoryInternal MediaBaseDescriptorFactory { get; }

        protected INamespaceRepository NamespaceRepository { get; }

        protected IRenderService RenderService { get; }

        protected IFindingDataService FindingDataService { get; }

        protected IMediaBaseDataService MediaBaseDataService => _mediaBaseDataService ?? (_mediaBaseDataService = Container.Resolve<IMediaBaseDataService>());

        protected IChunkService ChunkService => _chunkService ?? (_chunkService = Container.Resolve<IChunkService>());

        /// <summary>Whether the model may write its record and data; a model that may not stays as read.</summary>
        protected virtual bool IsAllowedToUpdateData => !IsDeleted && !IsOutsourced;

        /// <summary>True while the binary data differ from what is stored (imported or changed, not saved yet).</summary>
        protected bool IsDataDirty { get; set; }

        internal bool IsAllowedToUpdateDataOfTree => IsAllowedToUpdateData;

        internal bool IsDataDirtyOfTree => IsDataDirty;

        /// <summary>The file type of a DICOM copy kept beside data stored in another format; null when the medium has none.</summary>
        protected virtual string SnapshotFileType => null;

        public MediaBaseDto MediaBase { get; private set; }

        public MixinContainer MixinContainer { get; }

        public Guid Guid
        {
            get => MediaBase.Guid;
            set
            {
                if (MediaBase.Guid == value)
                {
                    return;
                }

                MediaBase.Guid = value;
                foreach (var child in ChildNodes.OfType<MediaBaseModel>())
                {
                    child.LinkToParent(this);
                }

                OnPropertyChanged();
            }
        }

        public int Id => MediaBase.Key;

        public string Name
        {
            get => MediaBase.Name;
            set
            {
                if (MediaBase.Name == value)
                {
                    return;
                }

                MediaBase.Name = value;
                OnPropertyChanged();
            }
        }

        public DateTime CreationTimeStamp
        {
            get => MediaBase.CreationTimeStamp;
            set
            {
                MediaBase.CreationTimeStamp = value;
                OnPropertyChanged();
            }
        }

        public IMediaBaseDescriptorModel MediaDescriptor
        {
            get
            {
                if (_mediaDescriptor == null && MediaBase.Descriptor != null)
                {
                    _mediaDescriptor = new MediaSummaryDescriptor(MediaBase.Descriptor);
                }

                return _mediaDescriptor;
            }
        }

        /// <summary>The root of the tree: the topmost node above this one, or this node when it has no parent.</summary>
        public IMediaBaseModelRoot RootNode
        {
            get
            {
                IMediaBaseModel node = this;
                while (node.ParentNode != null)
                {
                    node = node.ParentNode;
                }

                return node as IMediaBaseModelRoot ?? this;
            }
        }

        public IMediaBaseModel ParentNode { get; private set; }

        public IEnumerable<IMediaBaseModel> ChildNodes
        {
            get
            {
                lock (_childrenLock)
                {
                    return _children.ToList();
                }
            }
        }

        /// <summary>The patient of the tree (kept by its root).</summary>
        public IPatientModel Patient => IsTreeRoot ? _patient : RootNode.Patient;

        /// <summary>The storage path of a tree confirmed to belong to no patient; null otherwise.</summary>
        internal string NoPatientStoragePath => IsTreeRoot ? _noPatientStoragePath : (RootNode as MediaBaseModel)?.NoPatientStoragePath;

        private bool IsTreeRoot => ParentNode == null || RootNode == this;

        public IOrderModel Order
        {
            get
            {
                if (_order == null && MediaBase.Key > 0 && MediaBase.OrderId.HasValue)
                {
                    _order = OrderManager.TryGetOrderModelFromMediaGuid(Guid);
                }

                return _order;
            }
        }

        /// <summary>The anatomic regions set for this medium (comma separated), or null when it keeps those of its descriptor.</summary>
        public string CustomRegion => string.IsNullOrWhiteSpace(MediaBase.AnatomicRegions) ? null : MediaBase.AnatomicRegions;

        public ClassicRegionCollection ClassicRegions
        {
            get => ClassicRegionCollection.SafeDeserialize(EffectiveRegion);
            set
            {
                MediaBase.AnatomicRegions = value == null || value.Count == 0 ? null : value.Serialize();
                OnPropertyChanged();
                OnPropertyChanged(nameof(CustomRegion));
                OnPropertyChanged(nameof(EffectiveRegion));
            }
        }

        /// <summary>The custom regions, else the default regions stored with the descriptor.</summary>
        public string EffectiveRegion => CustomRegion ?? MediaBase.Descriptor?.DefaultAnatomicRegions;

        public string EffectiveTakeType => MediaDescriptor?.ClassicTakeType;

        public double? CustomDap { get; set; }

        /// <summary>The dose set by hand, else the dose the device reported.</summary>
        public double? EffectiveDap => CustomDap ?? AcquisitionInfo?.General?.ImageAreaDoseProduct;

        /// <summary>A dose may be set by hand for an x-ray medium whose device reported none.</summary>
        public bool IsAllowedToSetCustomDap => MediaDescriptor != null && MediaDescriptor.IsXRay && AcquisitionInfo?.General?.ImageAreaDoseProduct == null;

        public IAcquisitionInfo AcquisitionInfo => AcquisitionInfoSource?.AcquisitionInfo;

        public IAcquisitionInfoSource AcquisitionInfoSource { get; protected set; }

        /// <summary>The bytes the loaded data take.</summary>
        public virtual ulong CalculatedMemorySize => 0;

        public string FilePath => MediaBase.FilePath;

        public string FileType
        {
            get => MediaBase.FileType;
            protected set
            {
                MediaBase.FileType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>The file type new data of this kind of medium are stored in; null for media without data.</summary>
        public virtual string DefaultFileType => null;

        /// <summary>The extension of the stored data file (with its dot); null when the store chooses it.</summary>
        public string DataFileExtension { get; protected set; }

        public string ImportHash
        {
            get => MediaBase.ImportHash;
            protected set => MediaBase.ImportHash = value;
        }

        public bool HasFinding
        {
            get
            {
                if (!_hasFinding.HasValue)
                {
                    RefreshFindingRelatedData();
                }

                return _hasFinding ?? false;
            }
        }

        public bool IsDeleted => MediaBase.IsDeleted;

        public bool IsHidden => MediaBase.IsHidden;

        public MediaState State
        {
            get => MediaBase.State;
            set
            {
                MediaBase.State = value;
                OnPropertyChanged();
            }
        }

        public bool IsInitial
        {
            get => MediaBase.IsInitial;
            set
            {
                MediaBase.IsInitial = value;
                OnPropertyChanged();
            }
        }

        public bool? IsReimport
        {
            get => MediaBase.IsReimport;
            set => MediaBase.IsReimport = value;
        }

        public bool IsLoaded
        {
            get => _isLoaded;
            set
            {
                if (_isLoaded == value)
                {
                    return;
                }

                _isLoaded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>True while the data lie in an outsourced location (moved out and not brought back).</summary>
        public bool IsOutsourced => MediaBase.IsOutsourced();

        public bool IsDisposed { get; private set; }

        public bool? WasCreatedOnSite
        {
            get => MediaBase.WasCreatedOnSite;
            set => MediaBase.WasCreatedOnSite = value;
        }

        /// <summary>The preview; read from the store on first use when one is stored.</summary>
        public BitmapSource PreviewImage
        {
            get
            {
                if (_previewImage == null && !_previewImageRead)
                {
                    _previewImageRead = true;
                    _previewImage = ReadPreviewImage();
                }

                return _previewImage;
            }
            set
            {
                _previewImage = value;
                _previewImageRead = true;
                _previewImageChanged = true;
                OnPropertyChanged();
            }
        }

        public string Vendor
        {
            get => MediaBase.Vendor;
            set => MediaBase.Vendor = value;
        }

        /// <summary>
        /// Stores the record (and a changed preview); a medium that may not be updated is left as it is.
        /// </summary>
        public virtual void Update()
        {
            ThrowIfDisposed();
            if (!IsAllowedToUpdateData)
            {
                Logger.Warn($"The medium with Guid '{Guid}' may not be updated; it is left as stored.");
                return;
            }

            SavePreviewImageIfChanged();
            SaveRecord();
            Updated?.Invoke();
        }

        public virtual IEnumerable<MemCostToken> CalcLoadMemCost()
        {
            if (IsLoaded)
            {
                return new[] { MemCostToken.None };
            }

            var size = (long)Math.Min(EstimateDataSize(), long.MaxValue);
            return new[] { new MemCostToken(size, size) };
        }

        /// <summary>
        /// Reads the stored data through the loader of the file type; does nothing when they are loaded
        /// or the medium has none. Outsourced data can't be read.
        /// </summary>
        public virtual void Load()
        {
            ThrowIfDisposed();
            if (IsLoaded || string.IsNullOrEmpty(FileType) || string.IsNullOrEmpty(FilePath))
            {
                return;
            }

            if (IsOutsourced)
            {
                throw new InvalidOperationException($"The data of the medium with Guid '{Guid}' are outsourced and can't be loaded.");
            }

            _isReadingData = true;
            try
            {
                LoadData();
            }
            finally
            {
                _isReadingData = false;
            }

            IsDataDirty = false;
            IsLoaded = true;
        }

        /// <summary>Keeps the data loaded until as many <see cref="Unpin"/> calls.</summary>
        public void Pin()
        {
            _pinCount++;
        }

        /// <summary>Lets go of one pin; the last one lets the data of a stored medium go.</summary>
        public void Unpin()
        {
            if (_pinCount == 0)
            {
                return;
            }

            _pinCount--;
            if (_pinCount == 0 && IsLoaded && !IsDataDirty && Id > 0)
            {
                UnloadData();
                IsLoaded = false;
            }
        }

        /// <summary>Hangs the child under this node; its record names this node as parent and this tree's root.</summary>
        public virtual void AddChild(IMediaBaseModel child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            lock (_childrenLock)
            {
                if (_children.Contains(child))
                {
                    return;
                }

                _children.Add(child);
            }

            if (child is MediaBaseModel childModel)
            {
                childModel.LinkToParent(this);
            }

            OnPropertyChanged(nameof(ChildNodes));
        }

        /// <summary>Takes the child from under this node.</summary>
        protected void RemoveChildNode(IMediaBaseModel child)
        {
            bool removed;
            lock (_childrenLock)
            {
                removed = _children.Remove(child);
            }

            if (removed)
            {
                if (child is MediaBaseModel childModel)
                {
                    childModel.ParentNode = null;
                }

                OnPropertyChanged(nameof(ChildNodes));
            }
        }

        /// <summary>Makes the preview anew from the data (when the medium can make one) and stores it with the record.</summary>
        public virtual void CreateOrRefreshPreviewImage()
        {
            var preview = CreatePreviewImage();
            if (preview == null)
            {
                return;
            }

            PreviewImage = preview;
            if (Id > 0 && IsAllowedToUpdateData)
            {
                Update();
            }
        }

        /// <summary>
        /// Stores a DICOM copy beside data kept in another format, when the medium has such a copy and
        /// none is stored yet.
        /// </summary>
        public virtual void CreateSnapshotIfNecessary()
        {
            var snapshotFileType = SnapshotFileType;
            if (snapshotFileType == null || string.IsNullOrEmpty(FilePath) || FileType == snapshotFileType || IsOutsourced)
            {
                return;
            }

            var snapshotPath = MediaBase.BuildSnapshotPath();
            if (ChunkService.Exists(snapshotPath))
            {
                return;
            }

            Load();
            SaveSnapshot(snapshotFileType, snapshotPath);
        }

        public void ReplacePreviewImage(BitmapSource replacementImage)
        {
            PreviewImage = replacementImage;
            if (Id > 0 && IsAllowedToUpdateData)
            {
                Update();
            }
        }

        /// <summary>Reads again whether findings are stored for the medium.</summary>
        public void RefreshFindingRelatedData()
        {
            if (Id <= 0)
            {
                _hasFinding = false;
                return;
            }

            var hadFinding = _hasFinding;
            _hasFinding = FindingDataService.GetAllFindingsByMediaId(Id, 1, 0, false)?.Any() ?? false;
            if (hadFinding != _hasFinding)
            {
                OnPropertyChanged(nameof(HasFinding));
            }
        }

        /// <summary>Reads the stored record of the medium again (a medium not stored yet keeps its record).</summary>
        public void RefreshMediaBaseMetadata()
        {
            var stored = MediaBaseDataService.GetByGuid(Guid);
            if (stored == null)
            {
                return;
            }

            var previewPath = MediaBase.PreviewFilePath;
            MediaBase = stored;
            _mediaDescriptor = null;
            _order = null;
            if (previewPath != stored.PreviewFilePath && !_previewImageChanged)
            {
                _previewImage = null;
                _previewImageRead = false;
            }

            OnPropertyChanged(string.Empty);
        }

        public void RefreshMetadata()
        {
            RefreshMediaBaseMetadata();
            RefreshFindingRelatedData();
        }

        public void UpdateOnFindingCreatedOrModified()
        {
            RefreshFindingRelatedData();
            if (Id > 0 && IsAllowedToUpdateData)
            {
                MediaBase.MediaModified = DateTime.Now;
                SaveRecord();
            }
        }

        /// <summary>
        /// Takes the stored descriptor record when the medium holds only its logical name (a descriptor
        /// record not yet read).
        /// </summary>
        public void SharpenDescriptorIfPossible()
        {
            var descriptor = MediaBase.Descriptor;
            if (descriptor == null || descriptor.Key > 0 || string.IsNullOrEmpty(descriptor.LogicalName))
            {
                return;
            }

            var known = Container.Resolve<IMediaBaseDescriptorManager>().TryGetByLogicalName(descriptor.LogicalName);
            if (known == null)
            {
                return;
            }

            descriptor.Category = known.Category;
            descriptor.Classification = known.Classification;
            descriptor.IsXRay = known.IsXRay;
            descriptor.IsDisplayable = known.IsDisplayable;
            descriptor.ClassicTakeType = known.ClassicTakeType;
            _mediaDescriptor = known;
            OnPropertyChanged(nameof(MediaDescriptor));
        }

        public void UpdateAnatomicRegions(string updatedAnatomicRegions)
        {
            MediaBase.AnatomicRegions = string.IsNullOrWhiteSpace(updatedAnatomicRegions) ? null : updatedAnatomicRegions;
            OnPropertyChanged(nameof(CustomRegion));
            OnPropertyChanged(nameof(EffectiveRegion));
            OnPropertyChanged(nameof(ClassicRegions));
            Update();
        }

        /// <summary>Assigns the tree to the patient: every record of the tree takes the patient's key.</summary>
        public void SetPatient(IPatientModel patientModel)
        {
            if (!IsTreeRoot)
            {
                RootNode.SetPatient(patientModel);
                return;
            }

            _patient = patientModel;
            var patientKey = patientModel != null && patientModel.Key > 0 ? patientModel.Key : (int?)null;
            foreach (var node in this.GetSelfAndAllChildrenModels().OfType<MediaBaseModel>())
            {
                node.MediaBase.PatientKey = patientKey;
            }

            if (patientModel != null)
            {
                _noPatientStoragePath = null;
            }

            OnPropertyChanged(nameof(Patient));
        }

        /// <summary>
        /// Confirms that the tree belongs to no patient (so it may be saved without one); its data are
        /// stored under <paramref name="storagePath"/>.
        /// </summary>
        public void ConfirmMediaHasNoPatient(string storagePath)
        {
            if (!IsTreeRoot)
            {
                RootNode.ConfirmMediaHasNoPatient(storagePath);
                return;
            }

            if (string.IsNullOrWhiteSpace(storagePath))
            {
                throw new ArgumentException("A medium without patient needs a storage path.", nameof(storagePath));
            }

            if (_patient != null)
            {
                throw new InvalidOperationException($"The media tree with root Guid '{Guid}' belongs to a patient.");
            }

            _noPatientStoragePath = storagePath;
            foreach (var node in this.GetSelfAndAllChildrenModels().OfType<MediaBaseModel>())
            {
                node.MediaBase.PatientKey = null;
            }
        }

        /// <summary>
        /// Stores the tree, the root first and every node before those below it: each node's new data and
        /// its record. Once all are stored the nodes are marked complete, unless
        /// <paramref name="keepMediaStateIncomplete"/>. Returns the nodes stored; nodes that may not be
        /// updated are left out.
        /// </summary>
        public List<IMediaBaseModel> SaveTree(bool keepMediaStateIncomplete = false)
        {
            if (!IsTreeRoot)
            {
                return RootNode.SaveTree(keepMediaStateIncomplete);
            }

            if (_patient == null && _noPatientStoragePath == null)
            {
                throw new InvalidOperationException($"The media tree with root Guid '{Guid}' has no patient; assign one or confirm that it has none.");
            }

            var nodes = this.GetSelfAndAllChildrenModels()
                .OfType<MediaBaseModel>()
                .Where(node => node.IsAllowedToUpdateDataOfTree)
                .ToList();

            foreach (var node in nodes)
            {
                if (node.State == MediaState.ActiveAndComplete && node.IsDataDirtyOfTree)
                {
                    node.State = MediaState.Active;
                }

                node.SaveDataAndRecord();
            }

            if (!keepMediaStateIncomplete)
            {
                foreach (var node in nodes.Where(node => node.State != MediaState.ActiveAndComplete))
                {
                    node.State = MediaState.ActiveAndComplete;
                    node.SaveDataAndRecord();
                }
            }

            return nodes.Cast<IMediaBaseModel>().ToList();
        }
        public void SetOrder(IOrderModel order)
        {
            _order = order;
            MediaBase.OrderId = order is IAccessOrderModelKey accessKey && accessKey.Key > 0 ? accessKey.Key : (int?)null;
            OnPropertyChanged(nameof(Order));
        }

        /// <summary>Gives the medium the descriptor record of the logical name (a new medium of that kind).</summary>
        public void SetDescriptor(MediaBaseDescriptorDto descriptor)
        {
            MediaBase.Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            _mediaDescriptor = null;
            SharpenDescriptorIfPossible();
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        public override string ToString() => $"{GetType().Name} '{Name}' ({Guid})";

        /// <summary>Writes the binary data of the medium (when it has new or changed ones) and then its record.</summary>
        internal virtual void SaveDataAndRecord()
        {
            if (IsDataDirty && IsLoaded)
            {
                SaveData();
                IsDataDirty = false;
            }

            SavePreviewImageIfChanged();
            SaveRecord();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnloadData();
                IsLoaded = false;
            }
        }

        /// <summary>Reads the data through the loader of the file type from the stored file.</summary>
        protected virtual void LoadData()
        {
            var loader = LoaderSaverLocator?.GetLoader(FileType)
                         ?? throw new InvalidOperationException($"There is no loader for the file type '{FileType}' of the medium with Guid '{Guid}'.");
            using (var stream = ChunkService.Load(FilePath))
            {
                loader.Load(stream, this, true);
            }
        }

        /// <summary>
        /// Writes the data through the saver of the file type into the chunk store; data of a file type
        /// that has no saver (or of none) are written in the default file type of the medium.
        /// </summary>
        protected virtual void SaveData()
        {
            var saver = ChooseStorageFileType(fileType => LoaderSaverLocator?.GetSaver(fileType));
            if (saver == null)
            {
                return;
            }

            using (var stream = saver.Save(this))
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }

                var path = GetDataPath();
                ChunkService.Save(path, stream);
                MediaBase.FilePath = path;
            }
        }

        /// <summary>
        /// The writer of the file type the data are stored in: that of <see cref="FileType"/>, else that
        /// of <see cref="DefaultFileType"/> (which then becomes the file type); null for a medium without
        /// data (no file type and no default one).
        /// </summary>
        protected TWriter ChooseStorageFileType<TWriter>(Func<string, TWriter> getWriter) where TWriter : class
        {
            var writer = string.IsNullOrEmpty(FileType) ? null : getWriter(FileType);
            if (writer != null)
            {
                return writer;
            }

            if (string.IsNullOrEmpty(DefaultFileType))
            {
                if (string.IsNullOrEmpty(FileType))
                {
                    return null;
                }

                throw new InvalidOperationException($"There is no saver for the file type '{FileType}' of the medium with Guid '{Guid}'.");
            }

            writer = getWriter(DefaultFileType)
                     ?? throw new InvalidOperationException($"There is no saver for the file type '{DefaultFileType}' of the medium with Guid '{Guid}'.");
            FileType = DefaultFileType;
            return writer;
        }

        /// <summary>
        /// The path the data of the medium are stored at: the one the chunk store gives its record, put
        /// under the storage path of a tree confirmed to have no patient.
        /// </summary>
        protected string GetDataPath()
        {
            var path = ChunkService.GetVirtualPath(MediaBase);
            var noPatientStoragePath = NoPatientStoragePath;
            return string.IsNullOrEmpty(noPatientStoragePath) ? path : Path.Combine(noPatientStoragePath, Path.GetFileName(path));
        }

        /// <summary>Writes the DICOM copy through the saver of that file type.</summary>
        protected virtual void SaveSnapshot(string snapshotFileType, string snapshotPath)
        {
            var saver = LoaderSaverLocator?.GetSaver(snapshotFileType);
            if (saver == null)
            {
                Logger.Warn($"There is no saver for '{snapshotFileType}'; no snapshot of the medium with Guid '{Guid}' is made.");
                return;
            }

            using (var stream = saver.Save(this))
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }

                ChunkService.Save(snapshotPath, stream);
            }
        }

        /// <summary>Lets the loaded data go.</summary>
        protected virtual void UnloadData()
        {
        }

        /// <summary>The bytes the data of the medium take when loaded (an estimate before loading).</summary>
        protected virtual ulong EstimateDataSize() => CalculatedMemorySize;

        /// <summary>A new preview made from the data; null when this medium makes none.</summary>
        protected virtual BitmapSource CreatePreviewImage() => null;

        /// <summary>Takes over the source of the acquisition info of loaded or imported data.</summary>
        protected void SetAcquisitionInfoSource(IAcquisitionInfoSource acquisitionInfoSource)
        {
            AcquisitionInfoSource = acquisitionInfoSource;
            OnPropertyChanged(nameof(AcquisitionInfo));
            OnPropertyChanged(nameof(AcquisitionInfoSource));
        }

        /// <summary>
        /// Marks data taken over as loaded and, unless a loader hands them over while the stored data are
        /// read, as changed and not stored yet.
        /// </summary>
        protected void MarkDataChanged()
        {
            IsLoaded = true;
            if (_isReadingData)
            {
                return;
            }

            IsDataDirty = true;
            MediaBase.MediaModified = DateTime.Now;
        }

        protected void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Stores the record; the key the store gives a new record is taken over.</summary>
        protected void SaveRecord()
        {
            var stored = MediaBaseDataService.Save(MediaBase);
            if (stored != null && stored.Key > 0)
            {
                MediaBase.Key = stored.Key;
            }
        }

        private void LinkToParent(MediaBaseModel parent)
        {
            ParentNode = parent;
            MediaBase.Parent = parent.Guid;
            var root = (IMediaBaseModel)parent.RootNode ?? parent;
            foreach (var node in this.GetSelfAndAllChildrenModels().OfType<MediaBaseModel>())
            {
                node.MediaBase.RootNode = root.Guid;
                if (parent.MediaBase.PatientKey.HasValue)
                {
                    node.MediaBase.PatientKey = parent.MediaBase.PatientKey;
                }
            }
        }

        private BitmapSource ReadPreviewImage()
        {
            var path = MediaBase.PreviewFilePath;
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                using (var stream = ChunkService.Load(path))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    memory.Position = 0;
                    var decoder = BitmapDecoder.Create(memory, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    var frame = decoder.Frames[0];
                    frame.Freeze();
                    return frame;
                }
            }
            catch (Exception exception)
            {
                Logger.Warn($"The preview of the medium with Guid '{Guid}' could not be read from '{path}'.", exception);
                return null;
            }
        }

        private void SavePreviewImageIfChanged()
        {
            if (!_previewImageChanged)
            {
                return;
            }

            if (_previewImage == null)
            {
                MediaBase.PreviewFilePath = null;
            }
            else
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(_previewImage));
                using (var memory = new MemoryStream())
                {
                    encoder.Save(memory);
                    memory.Position = 0;
                    var path = GetDataPath() + ".preview.png";
                    ChunkService.Save(path, memory);
                    MediaBase.PreviewFilePath = path;
                }
            }

            _previewImageChanged = false;
        }
    }
}
