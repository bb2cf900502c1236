/*
 * Hosts a single CT volume as a multi-view 3D workspace: it checks that the incoming media holds
 * exactly one suitable volume, builds a layout of frames for it through the layout helper, and
 * keeps the workspace frame list, the current frame and the Layout property in step with that
 * layout. Layout, modus and interaction state go through versioned meta data maps. On session
 * restore, RestoreFrames first parks the restored frames in the restore info, and the map actions
 * then rebuild the layout from them. Brightness/contrast filter settings are stored per frame
 * family in three mappings that the view side loads and stores. Closing tears down the view,
 * clears frames, releases the layout helper and announces the closed media.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Synchronization;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Business.Filters;
using Evvovik.Business.Imaging3D.Contracts;
using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaSummaryContainer;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;
using Imaging3DResources = Evvovik.Imaging3D.Resources.Properties.Resources;
using CommonResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Workspace to show three-dimensional data, e.g. DICOM images from a CT.
    /// </summary>
    public class Imaging3DWorkspace : SidexisMediaWorkspaceBase, IImaging3DWorkspace, IZoomableFrameHost, IPanableFrameHost, IScrollableFrameHost, IMaximizableFrameHost, IViewFocusStateProvider, IViewDirectionProvider, IWorkspaceBCGFilterSynchronizer
    {
        /// <summary>
        /// Identifier shared by all three meta data map versions, so sessions written under any
        /// version resolve to this class.
        /// </summary>
        private const string META_DATA_MAP_IDENTIFIER = "Evvovik.Business.Imaging3D.Imaging3DWorkspace";
        /// <summary>
        /// Modus reported while no layout exists, and the modus the layout provider is built with
        /// in CanAdd before any volume is loaded.
        /// </summary>
        private const Imaging3DLayoutModus DEFAULT_MODUS = Imaging3DLayoutModus.TrueIsotropicTriSliceMaximized;

        private readonly ILayoutManager _layoutManager;
        private readonly IMediaManager _mediaManager;
    
        private readonly IOwsEventAggregator _eventAggregator;

        private readonly LayoutHelper _layoutHelper;

        private readonly Imaging3DWorkspaceRestoreInfo _restoreInfo;

        /// <summary>
        /// Serialises the check-memory-build sequence in DoAdd so two adds cannot interleave their
        /// frame list updates.
        /// </summary>
        private readonly object _addLock = new object();

        /// <summary>
        /// Access Sidexis user input controller
        /// </summary>
        private readonly IUserInputController _userInputController;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly Func<IImaging3DWorkspace> _workspaceFactory;
        private readonly IOwsFeatureInfo _featureInfo;
        /// <summary>
        /// Created lazily on the first Show and reused afterwards, so the same view instance is
        /// registered again on later calls.
        /// </summary>
        private LayoutableView _view;

        private IImaging3DLayout _layout;

        public Imaging3DWorkspace(SidexisMediaWorkspaceBaseDIArgs mediaBaseDiArgs, IImaging3DLayoutProviderFactory imaging3DLayoutProviderFactory, IOwsEventAggregator eventAggregator,
            ILayoutManager layoutManager, IMediaFrameVolProjectionMapper frameMapper, IMediaManager mediaManager,
            IUserInputController userInputController, Func<IProgressSequence> progressSequenceFactory, Func<IImaging3DWorkspace> workspaceFactory,
            IOwsFeatureInfo featureInfo)
            : base(mediaBaseDiArgs, "Examination3D", "Evvovik", Imaging3DResources.ExaminationDeskFriendlyTypeName)
        {
            _userInputController = userInputController;
            _progressSequenceFactory = progressSequenceFactory;
            _workspaceFactory = workspaceFactory;
            _featureInfo = featureInfo;
            _eventAggregator = eventAggregator;
            _layoutManager = layoutManager;
            _mediaManager = mediaManager;
            _restoreInfo = new Imaging3DWorkspaceRestoreInfo();
            // The thin projection mapping starts with no stored filter, while the panorama and
            // ceph mappings below each get an activated unsharp filter stored up front.
            ThinProjectionMapping = new BCGFilterMapping();
            CephMapping = new BCGFilterMapping();
            PanoramaMapping = new BCGFilterMapping();
            PanoramaMapping.AddFilterToStoredFilters(CreateUnsharpFilter(true));
            CephMapping.AddFilterToStoredFilters(CreateUnsharpFilter(true));

            // The helper receives this workspace, so layouts it builds can refer back to the host.
            _layoutHelper = new LayoutHelper(imaging3DLayoutProviderFactory, frameMapper, this);
        }

        private FilterChainElement CreateUnsharpFilter(bool activate)
        {
            return new FilterChainElement(new UnsharpFilter(new UnsharpFilterParameters()), activate);
        }

        #region MetaDataMap

        /// <summary>
        /// Registers all three map versions so a session saved under any of them can still be read.
        /// </summary>
        [MapperInitialization, UsedImplicitly]
        private static void InitializeMapper()
        {
            DefineMapV1();
            DefineMapV2();
            DefineMapV3();
        }

        private static void DefineMapV2()
        {
            // Version 2 adds the clipping interaction flag to version 1. The ActionTo steps run in
            // the order written: the modus is copied into the restore info before RestoreWorkspace
            // uses it, and the clipping interaction is set only after the layout exists.
            MediaWorkspaceBase.MetaDataMapper
                .DefineMap<Imaging3DWorkspace>(2, META_DATA_MAP_IDENTIFIER, false)
                .Prop(instance => instance.Modus)
                .ActionTo((meta, instance) =>
                {
                    instance._restoreInfo.Modus = meta.GetValue(() => instance.Modus, MediaWorkspaceBase.MetaDataMapper);
                })
                .ActionTo((meta, instance) =>
                {
                    instance.RestoreWorkspace();
                })
                .ActionFrom((instance, meta) =>
                {
                    // Saves true only when the active interaction is a Clipping3DInteraction; the
                    // read side below switches to clipping mode only when this flag is true.
                    meta.SetValue("Clipping3DInteraction", "Map", 1, instance.Interaction is Clipping3DInteraction);
                })
                .ActionTo((meta, instance) =>
                {
                    if (meta.GetValue<bool>("Clipping3DInteraction"))
                    {
                        instance.SetInteraction(new Clipping3DInteraction());
                    }
                });
        }

        private static void DefineMapV3()
        {
            // Version 3 also persists the three filter mappings. They are prepared for session
            // restore before RestoreWorkspace builds the layout, so their state is ready when
            // frames are shown.
            MediaWorkspaceBase.MetaDataMapper
                .DefineMap<Imaging3DWorkspace>(3, META_DATA_MAP_IDENTIFIER, true)
                .Prop(instance => instance.Modus)
                .Prop(instance => instance.ThinProjectionMapping)
                .Prop(instance => instance.CephMapping)
                .Prop(instance => instance.PanoramaMapping)
                .ActionTo((meta, instance) =>
                {
                    instance._restoreInfo.Modus = meta.GetValue(() => instance.Modus, MediaWorkspaceBase.MetaDataMapper);
                })
                .ActionTo((meta, instance) =>
                {
                    instance.ThinProjectionMapping.PrepareForSessionRestore();
                    instance.PanoramaMapping.PrepareForSessionRestore();
                    instance.CephMapping.PrepareForSessionRestore();
                    instance.RestoreWorkspace();
                })
                .ActionFrom((instance, meta) =>
                {
                    meta.SetValue("Clipping3DInteraction", "Map", 1, instance.Interaction is Clipping3DInteraction);
                })
                .ActionTo((meta, instance) =>
                {
                    if (meta.GetValue<bool>("Clipping3DInteraction"))
                    {
                        instance.SetInteraction(new Clipping3DInteraction());
                    }
                });
        }

        private static void DefineMapV1()
        {
            // Version 1 persists only the modus, then rebuilds the layout from the frames that
            // RestoreFrames stored in the restore info.
            MediaWorkspaceBase.MetaDataMapper
                .DefineMap<Imaging3DWorkspace>(1, META_DATA_MAP_IDENTIFIER, false)
                .Prop(instance => instance.Modus)
                .ActionTo((meta, instance) =>
                {
                    instance._restoreInfo.Modus = meta.GetValue(() => instance.Modus, MediaWorkspaceBase.MetaDataMapper);
                })
                .ActionTo((meta, instance) =>
                {
                    instance.RestoreWorkspace();
                });
        }

        #endregion

        #region IImaging3DWorkspace

        public IImaging3DLayout Layout
        {
            get
            {
                return _layout;
            }
            private set
            {
                // Setting goes through CompareSetRaiseProperty, so bound views are notified when a
                // new layout replaces the old one.
                CompareSetRaiseProperty(ref _layout, value);
            }
        }

        public Imaging3DLayoutModus Modus
        {
            // cannot be set from ViewModel
            get
            {
                // Derived from the layout and not stored; for example, after OnClosing sets Layout
                // to null, this reports DEFAULT_MODUS again.
                return Layout?.Modus ?? DEFAULT_MODUS;
            }
        }

        CommonImaging3D.IImaging3DLayout CommonImaging3D.IImaging3DWorkspace.Layout => Layout;

        /// <summary>
        /// Enum casts convert by numeric value, so the common and local modus enumerations must
        /// keep matching underlying values.
        /// </summary>
        CommonImaging3D.Imaging3DLayoutModus CommonImaging3D.IImaging3DWorkspace.Modus => (CommonImaging3D.Imaging3DLayoutModus)Modus;

        void CommonImaging3D.IImaging3DWorkspace.ChangeModus(CommonImaging3D.Imaging3DLayoutModus imaging3DLayoutModus) => ChangeModus((Imaging3DLayoutModus)imaging3DLayoutModus);
        
        private bool _isAnnotationHidden;
        public bool IsAnnotationHidden
        {
            get
            {
                return _isAnnotationHidden;
            }
            // Besides raising the change, the setter pushes the new value onto the annotations of
            // every current frame, so toggling it takes effect at once.
            set
            {
                CompareSetRaiseProperty(ref _isAnnotationHidden, value);
                UpdateAnnotationsVisibility();
            }
        }

        private IMediaFrameModel _maximizedFrame;
        public IMediaFrameModel MaximizedFrame
        {
            get
            {
                return _maximizedFrame;
            }
            private set
            {
                // Only changed through MaximizeFrame and DemaximizeFrame; null means no frame is
                // maximized.
                CompareSetRaiseProperty(ref _maximizedFrame, value);
            }
        }

        public BCGFilterMapping ThinProjectionMapping { get; private set; }
        public BCGFilterMapping CephMapping { get; private set; }
        public BCGFilterMapping PanoramaMapping { get; private set; }
        
        #endregion

        /// <summary>
        /// Builds one export entry per frame from a ToList snapshot of the frame list. The title is
        /// the frame type text followed by the media creation time.
        /// </summary>
        public override IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo =>
            MediaFrames.ToList().Select(frame => new ExportableImageViewInfo(frame.Guid, frame.MediaRoot, MediaDescriptorNameResolver.ShortName(
                frame.MediaRoot.MediaDescriptor, null), frame.GetMFType().ToTextResource(), LogicalTypeName, Title, BuildExportableImageViewTitle(frame), this));

        /// <summary>
        /// Resolves a volume only when exactly one container is given. Null media becomes an empty
        /// list and yields null, as do two or more containers or a null media manager.
        /// </summary>
        public static IVolumeModel TryRetrieveVolumeDirectly(IMediaManager mediaManager, IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaSummaryList = media as IList<IMediaSummaryContainer>
                                   ?? media?.ToList()
                                   ?? new List<IMediaSummaryContainer>();

            if (mediaSummaryList.Count == 1)
            {
                return mediaManager?.GetMediaModel<IVolumeModel>(mediaSummaryList[0].Info.Guid);
            }

            return null;
        }



        /// <summary>
        /// Changes modus of current layout
        /// </summary>
        /// <param name="imaging3DLayoutModus"></param>
        public void ChangeModus(Imaging3DLayoutModus imaging3DLayoutModus)
        {
            // With no layout there is nothing to rearrange, and asking for the current modus would
            // rebuild frames for nothing.
            if (Layout == null || Layout.Modus == imaging3DLayoutModus)
            {
                return;
            }

            // Any specific interaction is dropped before the frames are replaced, since it may be
            // bound to frames that the new layout discards.
            if (Interaction != null && !(Interaction is NoSpecificInteraction))
            {
                SetInteraction(new NoSpecificInteraction());
            }

            using (var progress = _progressSequenceFactory())
            {
                progress.PublishStart(CommonResources.Progress_PreparingDisplay, determine: 0f, measure: 0f, work: 0f);

                // The helper derives the new layout from the old one. The frame list is then
                // swapped wholesale before Layout is assigned, so observers of Layout see frames
                // that already match it.
                var newLayout = _layoutHelper.UpdateLayout(Layout, imaging3DLayoutModus);

                MediaFramesInternal.Clear();
                MediaFramesInternal.AddRange(newLayout.MediaFrames);

                Layout = newLayout;
            }

            // Published after the progress sequence is disposed, so listeners react once the
            // display preparation has finished.
            _eventAggregator.GetEvent<SelectedMediaFramesChangedEvent>().Publish(new OwsValueEventArgs<IMediaWorkspaceModel>(this));
        }

        #region IViewFocusStateProvider

        public bool CanSetViewFocus(ViewFocusState info)
        {
            // Focus can only be applied when this workspace shows the very same media instance (a
            // reference comparison, not a Guid comparison) as the stored state.
            return Layout?.AxialSliceVolume != null && ReferenceEquals(Layout.AxialSliceVolume.MediaRoot, info.MediaBaseModel);
        }

        public ViewFocusState GetViewFocus()
        {
            // Returns null when no frame is current. Otherwise it reads the axial slice volume
            // from Layout, which is expected to exist whenever a current frame is set.
            var mediaFrame = CurrentMediaFrame;
            if (mediaFrame == null)
            {
                return null;
            }

            var focusState = new ViewFocusState(mediaFrame.MediaRoot, mediaFrame.GetMFType().PersistenceID, LogicalTypeName,
                Layout.AxialSliceVolume.FocusPoint.Position, mediaFrame.DisplayFocus, mediaFrame.Zoom);

            // The clipping plane of the 3D perspective view is captured only while clipping mode
            // is active.
            if (Interaction is Clipping3DInteraction)
            {
                StoreClippingPlane(focusState, Layout.Perspective3DVolume);
            }

            return focusState;
        }

        public void SetViewFocus(ViewFocusState info)
        {
            if (!CanSetViewFocus(info))
            {
                throw new OwsInvalidOperationException("Cannot restore finding view state.");
            }

            // A state saved by a workspace of the same logical type restores its exact focus
            // point. A state from another workspace type falls back to the point of its display
            // focus.
            Layout.AxialSliceVolume.SetPosition(info.LogicalWorkspaceTypeName == LogicalTypeName ? info.FocusPointPosition : info.DisplayFocus.Point);
            if (info.LogicalViewTypeName == Layout.AxialSliceVolume.GetMFType().PersistenceID)
            {
                // Only set focus and zoom if transverse is active. The transverse view would override the settings when changing the position.
                Layout.AxialSliceVolume.Zoom = info.Zoom;
                Layout.AxialSliceVolume.SetDisplayFocus(info.DisplayFocus);
            }

            // Resets the interaction first; clipping mode is then restored only when the stored
            // meta data carries the true flag.
            SetInteraction(new NoSpecificInteraction());
            if (info.AdditionalMetaData.GetValue<bool>("Clipping3DInteraction"))
            {
                RestoreClippingPlane(info.AdditionalMetaData, Layout.Perspective3DVolume);
            }
        }

        #endregion
        
        #region IViewDirectionProvider

        public Vector3D? TryGetRotationVector()
        {
            // Uses the first 3D volume frame only and returns its rotation as a U, V, Z vector, or
            // null when no such frame exists.
            var frame = MediaFrames.OfType<IMediaFrameVol3DModel>().FirstOrDefault();

            if (frame == null)
            {
                return null;
            }

            return new Vector3D(frame.Rotation.U, frame.Rotation.V, frame.Rotation.Z);
        }

        #endregion

        #region IMediaWorkspaceModelInternal

        public IMediaWorkspaceModelInternal GetInstance()
        {
            // Creates a fresh workspace; logical type name and title are copied only when the
            // factory returns this concrete class.
            var result = _workspaceFactory();
            if (result is Imaging3DWorkspace workspace)
            {
                workspace.LogicalTypeName = LogicalTypeName;
                workspace.Title = Title;
            }

            return result;
        }

        #endregion

        #region Workspace Content Management

        public void MaximizeFrame(IMediaFrameModel frame)
        {
            MaximizedFrame = frame;
        }

        public void DemaximizeFrame()
        {
            MaximizedFrame = null;
        }


        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaContainers)
        {
            // Only an empty workspace accepts media, and only when volume data is supported, so at
            // most one volume is ever hosted.
            if (Media.Any() || !_featureInfo.SupportsVolumeData)
            {
                return false;
            }

            // The provider for the current modus (DEFAULT_MODUS before any layout) decides whether
            // a container is suitable through its CanCreate.
            var layoutProvider = _layoutHelper.CreateLayoutProvider(Modus);

            return mediaContainers.ContainsSingleSuitableVolumeContainer(layoutProvider.CanCreate);
        }

        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            // Materialises the sequence once, because it is read twice: for volume retrieval and
            // again inside the CanAdd check.
            var mediaSummaryList = media as IList<IMediaSummaryContainer> ?? media?.ToList() ?? new List<IMediaSummaryContainer>();

            // The CanAdd check is passed as a delegate so that it runs inside the add locks,
            // keeping the check and the layout build atomic.
            DoAdd(mediaSummaryList, TryRetrieveVolume(mediaSummaryList), out frames, canAdd: () =>
            {
                if (!CanAdd(mediaSummaryList))
                {
                    throw new OwsInvalidDataException($"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", mediaSummaryList)}");
                }
            });
        }

        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            // Starts with an empty list so callers get a non-null result even when the context has
            // no frames.
            frames = new List<IMediaFrameModel>();

            if (addFramesContext?.Frames?.Count > 0)
            {
                // Only the first frame decides the path: a volume root goes through the volume
                // layout without a CanAdd check, and anything else is handled by the base class.
                if (addFramesContext.Frames.First().MediaRoot is IVolumeModel volume)
                {
                    DoAdd(new List<IVolumeModel>() { volume }, volume, out frames);
                    return;
                }

                base.Add(addFramesContext, out frames);
            }
        }

        /// <summary>
        /// The outer lock blocks user input while showing progress, and the inner monitor
        /// serialises adds. The selection event fires only after both locks are released.
        /// </summary>
        private void DoAdd<T>(IList<T> media, IVolumeModel volumeToUse, out IEnumerable<IMediaFrameModel> frames, Action canAdd = null)
        {
            // Access Sidexis global semaphore  
            using (_userInputController.LockWithProgress())
            {
                lock (_addLock)
                {
                    canAdd?.Invoke();
                    CheckMemory(media);

                    PublishProgress(volumeToUse, out frames);
                }
            }

            _eventAggregator.GetEvent<SelectedMediaFramesChangedEvent>().Publish(new OwsValueEventArgs<IMediaWorkspaceModel>(this));
        }

        /// <summary>
        /// Looks up the base class's non-public memory check by reflection, for an overload whose
        /// parameter type is exactly IEnumerable&lt;T&gt; for the T this call uses. No matching
        /// overload gives MissingMethodException, and a false result gives
        /// OwsInsufficientMemoryException.
        /// </summary>
        private void CheckMemory<T>(IList<T> media)
        {
            MethodInfo mi = typeof(MediaWorkspaceBase).GetMethod("IsEnoughMemoryAvailableToOpenMedia",
                BindingFlags.Instance | BindingFlags.NonPublic,
                null,
                new Type[] { typeof(IEnumerable<T>) },
                null);

            if (mi == null)
            {
                throw new MissingMethodException($"Method {"IsEnoughMemoryAvailableToOpenMedia"} not found.");
            }

            if (!(bool)mi.Invoke(this, new Object[] { media }))
            {
                throw new OwsInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {(string.Join(", ", media))}");
            }
        }

        /// <summary>
        /// When a frame is passed, the layout is built from it; otherwise it is built from the
        /// volume. Either way the frame list is replaced, the axial slice becomes the current
        /// frame, and the out list is a separate copy of the layout frames.
        /// </summary>
        private void PublishProgress(IVolumeModel volumeToUse, out IEnumerable<IMediaFrameModel> frames, IMediaFrameVolProjection mediaFrame = null)
        {
            // Publish Progress to Sidexis (hide default progress bar and show a custom in the ViewModel)
            using (var progress = _progressSequenceFactory())
            {
                progress.PublishStart(CommonResources.Progress_PreparingDisplay, determine: 0, measure: 0, work: 0);
                Layout = mediaFrame != null ? _layoutHelper.UpdateLayout(Modus, mediaFrame) : _layoutHelper.UpdateLayout(Modus, volumeToUse);
                MediaFramesInternal.Clear();
                MediaFramesInternal.AddRange(Layout.MediaFrames);
                CurrentMediaFrame = Layout.AxialSliceVolume;
                frames = new List<IMediaFrameModel>(Layout.MediaFrames);
            }

            // Runs after the progress sequence has been disposed, so the acquisition check does
            // not happen under the progress display.
            MediaCheck.CheckAcquisitionWasInterrupted(volumeToUse);
        }

        #region CanRemove/Remove

        /// <summary>
        /// Frames cannot be removed one by one; every query is rejected, and Remove throws to
        /// match.
        /// </summary>
        public override IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames)
        {
            return new QueryRejection[]
            {
                QueryRejection.NotImplemented
            };
        }

        public override void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            throw new OwsNotSupportedException();
        }

        #endregion

        #region IMediaWorkspaceBase : MemCost/RemCost

        /// <summary>
        /// Returns no cost when the media could not be added. Otherwise the cost is estimated with
        /// the TrueIsotropicTriSliceMaximized provider, whatever the current modus.
        /// </summary>
        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaSummaryList = media as IList<IMediaSummaryContainer> ?? media?.ToList() ?? new List<IMediaSummaryContainer>();

            if (!CanAdd(mediaSummaryList))
            {
                return Enumerable.Empty<MemCostToken>();
            }

            var volumeToUse = TryRetrieveVolume(mediaSummaryList);

            return _layoutHelper.CreateLayoutProvider(Imaging3DLayoutModus.TrueIsotropicTriSliceMaximized).CalcCreateMemCost(volumeToUse);
        }

        #endregion

        #endregion

        #region UI

        public override void Show()
        {
            if (_view == null)
            {
                // Binds the view to this workspace in the diagnostic context and attaches context
                // help only on first creation.
                _view = _layoutManager.CreateLayoutableView<IImaging3DWorkspaceView, IImaging3DWorkspaceViewModel, IImaging3DWorkspace>(ContextCategory.Diagnostic1200, this);
                _view.RegisterContextHelp(Help.HelpFilename, Imaging3DResources.HelpTitle, "");
            }

            _layoutManager.RegisterView(_view);
            RegisterCommonCommands(_view);
        }

        public override void OnClosing()
        {
            base.OnClosing();
            if (_view != null)
            {
                _layoutManager.TryUnregisterView(_view);
                UnregisterCommonCommands(_view);
                (_view?.View as IImaging3DWorkspaceView)?.ViewModel?.Dispose();
            }

            // The media root is taken before the frame list is cleared, since afterwards no frame
            // is left to read it from.
            var mediaBase = MediaFramesInternal.FirstOrDefault()?.MediaRoot;
            var parentGuid = mediaBase?.Guid ?? Guid.Empty;
            // clear the data and the media frames
            MediaFramesInternal.Clear();
            CurrentMediaFrame = null;

            // release volume locked by the render pipeline
            _layoutHelper.Dispose();

            if (mediaBase != null)
            {
                // Collects the parent node and all of its children when a parent exists, otherwise
                // the root and its own children. The event's first Guid is still the root's own
                // Guid.
                List<IMediaBaseModel> allChildModels = mediaBase.ParentNode?.GetSelfAndAllChildrenModels().ToList() ?? mediaBase.GetSelfAndAllChildrenModels().ToList();
                List<Guid> allChildGuids = new List<Guid>();
                foreach (var childModel in allChildModels)
                {
                    allChildGuids.Add(childModel.Guid);
                }

                _eventAggregator.GetEvent<MediaFrameClosedEvent>().Publish(new MediaFrameClosedEventArgs(parentGuid, allChildGuids));
            }
            // Cleared last, so Modus falls back to DEFAULT_MODUS for any later CanAdd.
            Layout = null;
        }

        #endregion IUI

        protected override WorkspaceRestorationResult RestoreFrames(IEnumerable<FrameRestorationResult> frameRestorationResults)
        {
            var frameRestorationResultsList = frameRestorationResults as List<FrameRestorationResult> ?? frameRestorationResults?.ToList() ?? new List<FrameRestorationResult>();
            // One failed frame fails the whole restore and empties the stored frames, so
            // RestoreWorkspace later does nothing.
            if (frameRestorationResultsList.Any(frameRestorationResult => frameRestorationResult.HasError))
            {
                _restoreInfo.MediaFrameModels = Enumerable.Empty<IMediaFrameModel>();
                return new WorkspaceRestorationResult(false, Enumerable.Empty<WorkspaceRestorationIssue>());
            }

            var mediaFrameModels = frameRestorationResultsList.Where(frameRestorationResult => !frameRestorationResult.HasError).Select(frameRestorationResult => frameRestorationResult.Frame).ToList();
            // Checks memory for the media roots of all restored frames before any layout is built.
            if (!IsEnoughMemoryAvailableToOpenMedia(mediaFrameModels.Select(mediaFrameModel => mediaFrameModel.MediaRoot)))
            {
                return new WorkspaceRestorationResult(false, WorkspaceRestorationIssue.NotEnoughMemoryAvailable.AsEnumerable());
            }

            // Frames are kept for RestoreWorkspace only if every one of them may still be
            // displayed; otherwise a calibration change is reported.
            if (mediaFrameModels.All(ShallFrameBeDisplayed))
            {
                _restoreInfo.MediaFrameModels = mediaFrameModels;
                return new WorkspaceRestorationResult(true, Enumerable.Empty<WorkspaceRestorationIssue>());
            }
            else
            {
                return new WorkspaceRestorationResult(false, WorkspaceRestorationIssue.CalibrationChange.AsEnumerable());
            }
        }

        /// <summary>
        /// Called from the meta data map actions after RestoreFrames has filled the restore info;
        /// with no stored frames it leaves the workspace untouched.
        /// </summary>
        private void RestoreWorkspace()
        {
            if (!_restoreInfo.MediaFrameModels.Any())
            {
                return;
            }

            var layoutProvider = _layoutHelper.CreateLayoutProvider(_restoreInfo.Modus);

            // The provider is built for the restored modus and receives the restored frames, and
            // its resulting layout becomes the workspace layout.
            layoutProvider.Restore(_restoreInfo.MediaFrameModels);

            MediaFramesInternal.Clear();
            MediaFramesInternal.AddRange(_restoreInfo.MediaFrameModels);
            Layout = layoutProvider.Layout;
        }

        private static string BuildExportableImageViewTitle(IMediaFrameModel frame)
        {
            // The creation time is formatted with the current UI culture, so export titles follow
            // the user's display language.
            return $"{frame.GetMFType().ToTextResource()} {frame.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture)}";
        }

        private IVolumeModel TryRetrieveVolume(IEnumerable<IMediaSummaryContainer> mediaSummaryList)
        {
            // Merges the direct volume containers with the volumes found through projection
            // children, skipping duplicates. SingleOrDefault then gives null for none and throws
            // for more than one distinct volume.
            var mediaSummuries = mediaSummaryList.ToList();

            var volumeSummaryContainers = mediaSummuries.GetVolumeContainers();

            volumeSummaryContainers.AddRangeUnique(mediaSummuries.GetDistinctVolumesbyTheirProjectionChildren());

            return volumeSummaryContainers.Select(mediaSummaryContainer => _mediaManager.GetMediaModel<IVolumeModel>(mediaSummaryContainer.Info.Guid))
                .SingleOrDefault();
        }

        private static bool IsAnnotationValid(IAnnotationModel annotationModel)
        {
            // Only these five annotation types follow the hidden flag; all other annotations keep
            // their own visibility.
            return annotationModel != null
                && (annotationModel is FocusPointAnnotationModel
                    || annotationModel is PanoramaCurveAnnotationModel
                    || annotationModel is RectangleAnnotationModel
                    || annotationModel is FreeHandAnnotationModel
                    || annotationModel is ScaleAnnotationModel);
        }

        private static IEnumerable<IAnnotationModel> SelectValidMediaFrameAnnotations(IMediaFrameModel mediaFrameModel)
        {
            // A null frame or a null annotation list yields an empty sequence, so the SelectMany
            // in UpdateAnnotationsVisibility needs no null checks.
            return mediaFrameModel?.Annotations?.Where(IsAnnotationValid) ?? new List<IAnnotationModel>();
        }

        private void UpdateAnnotationsVisibility()
        {
            MediaFrames.SelectMany(SelectValidMediaFrameAnnotations).ForEach(UpdateVisibilityOfAnnotation);
        }

        private void UpdateVisibilityOfAnnotation(IAnnotationModel annotationModel)
        {
            annotationModel.IsHidden = IsAnnotationHidden;
        }
        
        /// <summary>
        /// Remove all settings of the filter mappings
        /// </summary>
        public void RemoveSettings()
        {
            // Resets all three filter mappings together; frames of every family lose their stored
            // settings.
            ThinProjectionMapping.Reset();
            CephMapping.Reset();
            PanoramaMapping.Reset();
        }

        /// <summary>
        /// Store settings of the current media frame in the corresponding mapping.
        /// </summary>
        /// <param name="mediaFrame">The current media frame.</param>
        public void StoreSettingsOfMediaFrame(IMediaFrameModel mediaFrame)
        {
            // The checks run in order, so a thin projection goes to the thin mapping even if a
            // later check would also match. Frames that match none of the three cases are ignored.
            if (mediaFrame.ToProjectionType() == ProjectionType.Thin)
            {
                ThinProjectionMapping.StoreSettings(mediaFrame);
            }
            else if (mediaFrame.GetMFType() == MFTypes.Panorama)
            {
                PanoramaMapping.StoreSettings(mediaFrame);
            }
            else if (mediaFrame is IMediaFrameVolThickSliceModel)
            {
                CephMapping.StoreSettings(mediaFrame);
            }
        }


        /// <summary>
        /// Load Settings for media frame.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        public void LoadSettingsForMediaFrame(IMediaFrameModel mediaFrame)
        {
            // Uses the same dispatch order as StoreSettingsOfMediaFrame, so a frame loads from the
            // very mapping it stored into.
            if (mediaFrame.ToProjectionType() == ProjectionType.Thin)
            {
                ThinProjectionMapping.LoadSettings(mediaFrame);
            }
            else if (mediaFrame.GetMFType() == MFTypes.Panorama)
            {
                PanoramaMapping.LoadSettings(mediaFrame);
            }
            else if (mediaFrame is IMediaFrameVolThickSliceModel)
            {
                CephMapping.LoadSettings(mediaFrame);
            }
        }
    }
}
