/*
 * Shows one volume as media frames arranged by a layout that LayoutHelper builds for the current
 * modus, and saves and restores that state with the session. Adding media runs from Add through
 * DoAdd, which validates and checks memory under the input lock and _addLock, into
 * PublishProgress. PublishProgress builds the layout, replaces MediaFramesInternal with the
 * layout's frames and makes the axial slice current; then SelectedMediaFramesChangedEvent is
 * published. On restore, the mapper actions put the saved modus into _restoreInfo, RestoreFrames
 * stores the frames there, and RestoreWorkspace rebuilds the layout from both. Per-kind
 * brightness/contrast settings (thin projection, panorama, thick slice) live in three
 * BCGFilterMapping objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using Evvovik.Business.Filters;
using Evvovik.Imaging3D.LayoutProviders;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaSummaryContainer;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Synchronization;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.TypeMapping;
using SidexisResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;
using Imaging3DResources = Evvovik.Imaging3D.Resources.Properties.Resources;

namespace Evvovik.Imaging3D.Workspace
{
    public class Imaging3DWorkspace
        : SidexisMediaWorkspaceBase,
          IImaging3DWorkspace,
          IZoomableFrameHost,
          IPanableFrameHost,
          IScrollableFrameHost,
          IMaximizableFrameHost,
          IViewFocusStateProvider,
          IViewDirectionProvider,
          IWorkspaceBCGFilterSynchronizer
    {
        /// <summary>
        /// Serializes the check, memory test and layout build in DoAdd, so two adds cannot
        /// interleave their frame replacement.
        /// </summary>
        private readonly object _addLock;

        private readonly ILayoutManager _layoutManager;

        private readonly IMediaManager _mediaManager;

        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// Holds the modus and restored frames between RestoreFrames and RestoreWorkspace;
        /// RestoreWorkspace does nothing while its frame list is empty.
        /// </summary>
        private readonly Imaging3DWorkspaceRestoreInfo _restoreInfo;

        private readonly IUserInputController _userInputController;

        private readonly Func<IProgressSequence> _progressSequenceFactory;

        private readonly Func<IImaging3DWorkspace> _workspaceFactory;

        private readonly LayoutHelper _layoutHelper;

        private readonly Func<Imaging3DWorkspaceViewModel> _imaging3DWorkspaceViewModelFactory;

        private readonly IHelpManager _helpManager;

        /// <summary>
        /// Created on the first Show and reused after that; OnClosing sets it back to null.
        /// </summary>
        private LayoutableView _view;

        /// <summary>
        /// Null until the first add or restore, and again after OnClosing.
        /// </summary>
        private IImaging3DLayout _layout;

        private IMediaFrameModel _maximizedFrame;

        private bool _isAnnotationHidden;
        private Guid? _maximizedFrameGuid;
        private BCGFilterMapping _thinProjectionMapping;
        private BCGFilterMapping _cephMapping;
        private BCGFilterMapping _panoramaMapping;

        public IImaging3DLayout Layout
        {
            get
            {
                return _layout;
            }

            private set
            {
                CompareSetRaiseProperty(ref _layout, value);
            }
        }

        /// <summary>
        /// Falls back to SimpleLayout while there is no layout, so CanAdd on an empty workspace and
        /// a save after closing both use SimpleLayout.
        /// </summary>
        public Imaging3DLayoutModus Modus => Layout?.Modus ?? Imaging3DLayoutModus.SimpleLayout;

        public bool IsAnnotationHidden
        {
            get
            {
                return _isAnnotationHidden;
            }

            // Visibility is pushed to the annotations even when the value is unchanged, because
            // UpdateAnnotationsVisibility runs after every assignment; only frames present at that
            // moment are touched.
            set
            {
                CompareSetRaiseProperty(ref _isAnnotationHidden, value);
                UpdateAnnotationsVisibility();
            }
        }

        public IMediaFrameModel MaximizedFrame
        {
            get
            {
                return _maximizedFrame;
            }

            private set
            {
                // The Guid is kept in step here (null when demaximized), because the V4 map
                // persists the Guid rather than the frame.
                CompareSetRaiseProperty(ref _maximizedFrame, value);

                MaximizedFrameGuid = _maximizedFrame?.Guid;
            }
        }

        /// <summary>
        /// Only written through MaximizedFrame, so it always matches the maximized frame's Guid or
        /// is null.
        /// </summary>
        public Guid? MaximizedFrameGuid
        {
            get
            {
                return _maximizedFrameGuid;
            }

            private set
            {
                _maximizedFrameGuid = value;
            }
        }

        /// <summary>
        /// The three mappings hold the stored filter settings for their frame kind;
        /// StoreSettingsOfMediaFrame and LoadSettingsForMediaFrame choose among them, and maps V3
        /// and V4 persist them.
        /// </summary>
        public BCGFilterMapping ThinProjectionMapping
        {
            get
            {
                return _thinProjectionMapping;
            }

            private set
            {
                _thinProjectionMapping = value;
            }
        }

        public BCGFilterMapping CephMapping
        {
            get
            {
                return _cephMapping;
            }

            private set
            {
                _cephMapping = value;
            }
        }

        public BCGFilterMapping PanoramaMapping
        {
            get
            {
                return _panoramaMapping;
            }

            private set
            {
                _panoramaMapping = value;
            }
        }

        /// <summary>
        /// The frame collection is copied with ToList before projecting. Each entry's title is
        /// built by BuildExportableImageViewTitle as "&lt;type text&gt; &lt;creation time&gt;".
        /// </summary>
        public override IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo =>
          MediaFrames.ToList().Select(
            frame => new ExportableImageViewInfo(
              frame.Guid,
              frame.MediaRoot,
              MediaDescriptorNameResolver.ShortName(frame.MediaRoot.MediaDescriptor, null),
              frame.GetMFType().ToTextResource(),
              LogicalTypeName,
              Title,
              BuildExportableImageViewTitle(frame),
              this));

        /// <summary>
        /// Returns a volume only when exactly one container is given: a null or empty sequence, or
        /// two or more containers, yield null, and so does a null mediaManager.
        /// </summary>
        public static IVolumeModel TryRetrieveVolumeDirectly(
          IMediaManager mediaManager,
          IEnumerable<IMediaSummaryContainer> media)
        {
            // An existing list is reused to avoid enumerating twice; a null sequence becomes an
            // empty list, so the count test gives null.
            var mediaSummaryContainers = media as IList<IMediaSummaryContainer> ?? media?.ToList()
                                         ?? new List<IMediaSummaryContainer>();

            if (mediaSummaryContainers.Count == 1)
            {
                return mediaManager?.GetMediaModel<IVolumeModel>(mediaSummaryContainers[0].Info.Guid);
            }

            return null;
        }

        public void ChangeModus(Imaging3DLayoutModus imaging3DLayoutModus)
        {
            // A workspace without a layout has no frames to rearrange, and the same modus needs no
            // rebuild.
            if (Layout == null)
            {
                return;
            }

            if (Layout.Modus == imaging3DLayoutModus)
            {
                return;
            }

            // Any specific interaction is dropped before the frames are swapped, so none stays
            // active across the layout change.
            if (Interaction != null && !(Interaction is NoSpecificInteraction))
            {
                SetInteraction(new NoSpecificInteraction());
            }

            IImaging3DLayout layout;
            using (var progressSequence = _progressSequenceFactory())
            {
                progressSequence.PublishStart(SidexisResources.Progress_PreparingDisplay);
                // The new layout is derived from the existing one, then the frame list is replaced
                // before Layout is set. Unlike PublishProgress, CurrentMediaFrame is not
                // reassigned here.
                layout = _layoutHelper.UpdateLayout(Layout, imaging3DLayoutModus);
                MediaFramesInternal.Clear();
                MediaFramesInternal.AddRange(layout.MediaFrames);
                Layout = layout;
            }

            // Published after the progress sequence has been disposed, so listeners see the final
            // frame set.
            _eventAggregator.GetEvent<SelectedMediaFramesChangedEvent>()
              .Publish(new OwsValueEventArgs<IMediaWorkspaceModel>(this));
        }

        /// <summary>
        /// True only when the layout has an axial slice volume whose MediaRoot equals the state's
        /// media; a null layout or missing axial slice gives false.
        /// </summary>
        public bool CanSetViewFocus(ViewFocusState info)
        {
            return Layout?.AxialSliceVolume != null
                     ? Layout.AxialSliceVolume.MediaRoot == info.MediaBaseModel
                     : false;
        }

        public ViewFocusState GetViewFocus()
        {
            // The current frame supplies the display focus and zoom, while the focus point
            // position always comes from the axial slice volume; the layout is therefore expected
            // to exist whenever a current frame does.
            var thinProjection = CurrentMediaFrame;
            if (thinProjection == null)
            {
                return null;
            }

            var viewFocusState = new ViewFocusState(
              thinProjection.MediaRoot,
              thinProjection.GetMFType().PersistenceID,
              LogicalTypeName,
              Layout.AxialSliceVolume.FocusPoint.Position,
              thinProjection.DisplayFocus,
              thinProjection.Zoom);
            // The clipping plane is stored only while the clipping interaction is active;
            // otherwise the state carries no plane data.
            if (!(Interaction is Clipping3DInteraction))
            {
                return viewFocusState;
            }

            // Store Vol3d Plane information in view focus state
            StoreClippingPlane(viewFocusState, Layout.Perspective3DVolume);

            return viewFocusState;
        }

        public void SetViewFocus(ViewFocusState info)
        {
            // The state must belong to this layout's axial volume, as tested by CanSetViewFocus.
            if (!CanSetViewFocus(info))
            {
                throw new OwsInvalidOperationException("Cannot restore finding view state.");
            }

            // A state saved by a workspace of the same logical type restores its exact focus
            // point; a state from another workspace type falls back to the point of its display
            // focus.
            Layout.AxialSliceVolume.SetPosition(info.LogicalWorkspaceTypeName == LogicalTypeName ? info.FocusPointPosition : info.DisplayFocus.Point);

            // Zoom and display focus are copied only when the state was taken from a frame of the
            // axial slice's own type, since they would not fit another view type.
            if (info.LogicalViewTypeName == Layout.AxialSliceVolume.GetMFType().PersistenceID)
            {
                Layout.AxialSliceVolume.Zoom = info.Zoom;

                Layout.AxialSliceVolume.SetDisplayFocus(info.DisplayFocus);
            }

            // The interaction is reset every time; when the metadata flag is set only the clipping
            // plane is restored onto the 3D volume, and the interaction itself stays
            // NoSpecificInteraction.
            SetInteraction(new NoSpecificInteraction());

            if (!info.AdditionalMetaData.GetValue<bool>("Clipping3DInteraction", null))
            {
                return;
            }

            RestoreClippingPlane(info.AdditionalMetaData, Layout.Perspective3DVolume);
        }

        public Vector3D? TryGetRotationVector()
        {
            // Uses the first 3D volume frame. Returns null when the layout has none.
            var imaging3DMediaFrame = MediaFrames.OfType<IMediaFrameVol3DModel>().FirstOrDefault();
            if (imaging3DMediaFrame == null)
            {
                return null;
            }

            // Rotation components U, V and Z map to X, Y and Z of the vector.
            return new Vector3D(imaging3DMediaFrame.Rotation.U, imaging3DMediaFrame.Rotation.V, imaging3DMediaFrame.Rotation.Z);
        }

        public IMediaWorkspaceModelInternal GetInstance()
        {
            // LogicalTypeName and Title are copied only when the factory returns an
            // Imaging3DWorkspace; any other instance is returned untouched.
            var instance = _workspaceFactory();
            if (!(instance is Imaging3DWorkspace workspace))
            {
                return instance;
            }

            workspace.LogicalTypeName = LogicalTypeName;
            workspace.Title = Title;

            return workspace;
        }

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
            // The workspace holds a single volume, so it accepts media only while empty.
            if (Media.Any())
            {
                return false;
            }

            // The provider for the current modus decides. The containers must hold a single
            // suitable volume that it can build a layout for.
            var imagingLayoutProvider =
              _layoutHelper.CreateLayoutProvider(Modus);

            return mediaContainers.ContainsSingleSuitableVolumeContainer(
              v => imagingLayoutProvider.CanCreate(v));
        }

        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            // A list given in is reused; null becomes an empty list, which CanAdd then rejects.
            var mediaSummaryList = media as IList<IMediaSummaryContainer> ?? media?.ToList() ?? new List<IMediaSummaryContainer>();

            // The volume is looked up here, before the check. The check itself runs later inside
            // DoAdd under both locks and throws OwsInvalidDataException listing the containers
            // when CanAdd refuses.
            DoAdd(mediaSummaryList, TryRetrieveVolume(mediaSummaryList), out frames, () =>
            {
                if (!CanAdd(mediaSummaryList))
                {
                    throw new OwsInvalidDataException("The provided data cannot be added to the workspace (" + LogicalTypeName + "): " + string.Join(", ", mediaSummaryList));
                }
            });
        }

        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            frames = new List<IMediaFrameModel>();
            if (addFramesContext == null)
            {
                return;
            }

            // A null context, a null frame list or zero frames all end here with an empty result:
            // a null count makes the comparison false, so the negation returns.
            var previousFrameCount = addFramesContext.Frames?.Count;
            if (!(previousFrameCount > 0))
            {
                return;
            }

            // Only the first frame's root decides. A volume rebuilds the whole layout around it
            // with no CanAdd check; any other root goes to the base implementation.
            var volumeModel = addFramesContext.Frames.First().MediaRoot as IVolumeModel;
            if (volumeModel != null)
            {
                DoAdd(new List<IVolumeModel>() { volumeModel }, volumeModel, out frames);
            }
            else
            {
                base.Add(addFramesContext, out frames);
            }
        }

        private void DoAdd<T>(
          IList<T> media,
          IVolumeModel volumeToUse,
          out IEnumerable<IMediaFrameModel> frames,
          Action canAdd = null)
        {
            // The input lock is taken first and _addLock inside it. If canAdd or CheckMemory
            // throws, the layout and frames stay as they were and no event is published.
            using (_userInputController.LockWithProgress())
            {
                lock (_addLock)
                {
                    canAdd?.Invoke();
                    CheckMemory(media);

                    PublishProgress(volumeToUse, out frames);
                }
            }

            // Published only after both locks are released and the layout is in place.
            _eventAggregator.GetEvent<SelectedMediaFramesChangedEvent>()
              .Publish(new OwsValueEventArgs<IMediaWorkspaceModel>(this));
        }

        private void CheckMemory<T>(IList<T> media)
        {
            // Looks up a non-public instance overload on MediaWorkspaceBase whose parameter is
            // exactly IEnumerable<T> for this call's T. Here T is IMediaSummaryContainer from the
            // first Add or IVolumeModel from the second.
            var method = typeof(MediaWorkspaceBase).GetMethod(
              "IsEnoughMemoryAvailableToOpenMedia",
              BindingFlags.NonPublic | BindingFlags.Instance,
              Type.DefaultBinder,
              new[] { typeof(IEnumerable<T>) },
              null);
            if (method == null)
            {
                // Without a matching overload no memory test is possible, so the add stops here.
                throw new MissingMethodException("Method IsEnoughMemoryAvailableToOpenMedia not found.");
            }

            if ((bool)method.Invoke(this, new object[] { media }))
            {
                return;
            }

            // The message lists every media item through its string form.
            throw new OwsInsufficientMemoryException(
              "Not enough memory available to add media to the workspace (" + LogicalTypeName + "): "
              + string.Join(", ", media));
        }

        private void PublishProgress(
          IVolumeModel volumeToUse,
          out IEnumerable<IMediaFrameModel> frames,
          IMediaFrameVolProjection mediaFrame = null)
        {
            using (var progressSequence = _progressSequenceFactory())
            {
                progressSequence.PublishStart(SidexisResources.Progress_PreparingDisplay);
                // The layout is built for the current Modus, from the projection frame when one is
                // passed and from the volume otherwise.
                Layout = mediaFrame != null ? _layoutHelper.UpdateLayout(Modus, mediaFrame) : _layoutHelper.UpdateLayout(Modus, volumeToUse);
                MediaFramesInternal.Clear();
                MediaFramesInternal.AddRange(Layout.MediaFrames);
                // The axial slice becomes the current frame after every add.
                CurrentMediaFrame = Layout.AxialSliceVolume;
                // Callers get a copy of the layout's frame list, not the layout's own collection.
                frames = new List<IMediaFrameModel>(Layout.MediaFrames);
            }

            // Runs after the progress sequence has been disposed, once the display has been
            // prepared.
            MediaCheck.CheckAcquisitionWasInterrupted(volumeToUse);
        }

        /// <summary>
        /// Frames cannot be removed one by one: the query always answers NotImplemented and Remove
        /// always throws.
        /// </summary>
        public override IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames) => QueryRejection.NotImplemented.AsEnumerable();

        public override void Remove(IEnumerable<IMediaFrameModel> frames) => throw new OwsNotSupportedException();

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaContainers = media as IList<IMediaSummaryContainer> ?? media?.ToList() ?? new List<IMediaSummaryContainer>();

            // Media that cannot be added costs nothing, so an empty cost list is returned.
            if (!CanAdd(mediaContainers))
            {
                return Enumerable.Empty<MemCostToken>();
            }

            var volumeToCheck = TryRetrieveVolume(mediaContainers);

            // The cost is always calculated with the SimpleLayout provider, whatever the current
            // modus is.
            return _layoutHelper.CreateLayoutProvider(Imaging3DLayoutModus.SimpleLayout)
              .CalcCreateMemCost(volumeToCheck);
        }

        public override void Show()
        {
            // The view and its view model are built once; the view model gets this workspace as
            // its model before the view wraps it.
            if (_view == null)
            {
                var viewModel = _imaging3DWorkspaceViewModelFactory();
                viewModel.Model = this;

                _view = new LayoutableView(
                  new Imaging3DWorkspaceView(viewModel),
                  ContextCategory.All,
                  _helpManager);
                _view.RegisterContextHelp(Help.HelpFilename, Imaging3DResources.HelpTitle, "", Help.OnlineHelpUrl);
            }

            // Every call registers the view and the common commands again, even when the view
            // already existed.
            _layoutManager.RegisterView(_view);
            RegisterCommonCommands(_view);
        }

        public override void OnClosing()
        {
            // The field is cleared before unregistering, so a later Show builds a new view instead
            // of reusing the closed one.
            base.OnClosing();
            var view = _view;
            _view = null;

            if (view != null)
            {
                _layoutManager.TryUnregisterView(view);
                UnregisterCommonCommands(view);

                if (view.View is Imaging3DWorkspaceView imaging3DWorkspaceView)
                {
                    // The view model is disposed here because the view is not kept after closing.
                    imaging3DWorkspaceView.ViewModel?.Dispose();
                }
            }

            MediaFramesInternal.Clear();

            CurrentMediaFrame = null;

            // Frames and current frame are cleared before the layout helper is disposed.
            // Afterwards Layout is null, so Modus reads SimpleLayout.
            _layoutHelper.Dispose();

            MediaInternal.Clear();

            Layout = null;
        }

        public override void OnClosed()
        {
            // Cleared again before the base close, in case it was set after OnClosing.
            CurrentMediaFrame = null;
            base.OnClosed();
        }

        protected override WorkspaceRestorationResult RestoreFrames(
          IEnumerable<FrameRestorationResult> frameRestorationResults)
        {
            // An incoming List is reused; any other sequence is copied once, and null becomes an
            // empty list.
            var results = frameRestorationResults as List<FrameRestorationResult>;
            var enumerable = frameRestorationResults;
            if (results == null)
            {
                enumerable = frameRestorationResults;
                results = enumerable?.ToList() ?? new List<FrameRestorationResult>();
            }

            var frameRestorationResultList = results;

            // Every frame belongs to one layout, so a single failed frame fails the whole restore.
            // Clearing the stored frames also makes RestoreWorkspace a no-op.
            if (frameRestorationResultList.Any(frameRestorationResult => frameRestorationResult.HasError))
            {
                // Because of the Layout, we need to fail if at least one frame couldn't restore.
                _restoreInfo.MediaFrameModels = Enumerable.Empty<IMediaFrameModel>();

                return new WorkspaceRestorationResult(
                  false,
                  Enumerable.Empty<WorkspaceRestorationIssue>());
            }

            var mediaFrameModels = frameRestorationResultList
              .Where(frameRestorationResult => !frameRestorationResult.HasError).Select(
                frameRestorationResult => frameRestorationResult.Frame).ToList();
            // After a memory or display failure the stored frames are left as they were; only full
            // success at the end replaces them.
            if (!IsEnoughMemoryAvailableToOpenMedia(
              mediaFrameModels.Select(mediaFrameModel => mediaFrameModel.MediaRoot)))
            {
                return new WorkspaceRestorationResult(
                  false,
                  WorkspaceRestorationIssue.NotEnoughMemory.AsEnumerable());
            }

            // Every frame must pass ShallFrameBeDisplayed. If even one fails, the result is
            // NoValidFramesFound.
            if (mediaFrameModels.All(ShallFrameBeDisplayed))
            {
                _restoreInfo.MediaFrameModels = mediaFrameModels;

                return new WorkspaceRestorationResult(true, Enumerable.Empty<WorkspaceRestorationIssue>());
            }

            return new WorkspaceRestorationResult(
              false,
              WorkspaceRestorationIssue.NoValidFramesFound.AsEnumerable());
        }

        [UsedImplicitly]
        [MapperInitialization]
        private static void InitializeMapper()
        {
            // Registers all four map versions. Only V4 passes true as the third DefineMap
            // argument; V1 to V3 pass false.
            DefineMapV1();
            DefineMapV2();
            DefineMapV3();
            DefineMapV4();
        }

        private static string BuildExportableImageViewTitle(object frame)
        {
            // Builds "<frame type text> <root creation time>", with the time formatted for the
            // current UI culture.
            return ((IMediaFrameModel)frame).GetMFType().ToTextResource() + " " +
                   ((IMediaFrameModel)frame).MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
        }

        private IVolumeModel TryRetrieveVolume(IEnumerable<IMediaSummaryContainer> mediaSummaryList)
        {
            // Volumes come from volume containers given directly and from the distinct volumes
            // behind any projection containers, merged through AddRangeUnique.
            var imageContainers = mediaSummaryList.ToList();
            var volumeContainers = imageContainers.GetVolumeContainers();
            volumeContainers.AddRangeUnique(
              imageContainers.GetDistinctVolumesbyTheirProjectionChildren());
            // SingleOrDefault gives null when no volume is found and throws
            // InvalidOperationException when more than one remains.
            return volumeContainers.Select(
                mediaSummaryContainer =>
                  (IVolumeModel)_mediaManager.GetMediaModel<IVolumeModel>(mediaSummaryContainer.Info.Guid))
              .SingleOrDefault();
        }

        private static bool IsAnnotationValid(object annotationModel)
        {
            // Only these five annotation types follow the workspace's hide flag; any other
            // annotation keeps its own IsHidden value.
            switch (annotationModel)
            {
                case ScaleAnnotationModel _:
                case FocusPointAnnotationModel _:
                case RectangleAnnotationModel _:
                case FreeHandAnnotationModel _:
                case PanoramaCurveAnnotationModel _:
                    return true;

                default:
                    return false;
            }
        }

        private static IEnumerable<IAnnotationModel> SelectValidMediaFrameAnnotations(
          object mediaFrameModel)
        {
            // A frame that is not an IAnnotationHost makes the cast throw. A null annotation
            // collection yields an empty list.
            var mediaFrameAnnotations = ((IAnnotationHost)mediaFrameModel)?.Annotations;
            return mediaFrameAnnotations?.Where(IsAnnotationValid) ?? new List<IAnnotationModel>();
        }

        private void RestoreWorkspace()
        {
            // Nothing is restored unless RestoreFrames stored frames that were all valid.
            if (!_restoreInfo.MediaFrameModels.Any())
            {
                return;
            }

            // The provider for the saved modus, not the current one, rebuilds the layout from the
            // restored frames.
            IImaging3DLayoutProvider<IImaging3DLayout> imaging3DLayoutProvider =
              _layoutHelper.CreateLayoutProvider(_restoreInfo.Modus);

            imaging3DLayoutProvider.Restore(_restoreInfo.MediaFrameModels);

            MediaFramesInternal.Clear();
            MediaFramesInternal.AddRange(_restoreInfo.MediaFrameModels);

            // Layout is set only after the provider has restored the frames and the frame list has
            // been replaced.
            Layout = imaging3DLayoutProvider.Layout;
        }

        private void UpdateAnnotationsVisibility()
        {
            // Walks the valid annotations of every current frame and copies the hide flag onto
            // each one.
            MediaFrames.SelectMany(SelectValidMediaFrameAnnotations)
              .ForEach(UpdateVisibilityOfAnnotation);
        }

        private void UpdateVisibilityOfAnnotation(IAnnotationModel annotationModel)
        {
            annotationModel.IsHidden = IsAnnotationHidden;
        }

        private FilterChainElement CreateUnsharpFilter(bool activate)
        {
            return new FilterChainElement(new UnsharpFilter(new UnsharpFilterParameters()), activate);
        }

        /// <summary>
        /// Clears the stored settings of all three frame kinds.
        /// </summary>
        public void RemoveSettings()
        {
            ThinProjectionMapping.Reset();
            CephMapping.Reset();
            PanoramaMapping.Reset();
        }

        public void StoreSettingsOfMediaFrame(IMediaFrameModel mediaFrame)
        {
            // The tests run in order (thin projection, then panorama type, then thick slice), so a
            // frame matching several goes to the first match; a frame matching none is ignored.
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

        public void LoadSettingsForMediaFrame(IMediaFrameModel mediaFrame)
        {
            // Uses the same order as StoreSettingsOfMediaFrame, so each frame reads back from the
            // mapping it was stored to.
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

        private static void DefineMapV1()
        {
            // Saves the modus. On load the modus goes into _restoreInfo before RestoreWorkspace
            // runs, so the layout is rebuilt in the saved modus.
            MetaDataMapper.DefineMap<Imaging3DWorkspace>(
                    1,
                    "Evvovik.Business.Imaging3D.Imaging3DWorkspace",
                    false)
              .Prop<Imaging3DLayoutModus, Imaging3DLayoutModus>(instance => instance.Modus)
              .ActionTo(
                (meta, instance) => instance._restoreInfo.Modus =
                                      meta.GetValue(
                                        () => instance.Modus,
                                        MetaDataMapper,
                                        null))
              .ActionTo((meta, instance) => instance.RestoreWorkspace());
        }

        private static void DefineMapV2()
        {
            // Like V1, plus a flag that records whether the clipping interaction was active at
            // save time.
            MetaDataMapper.DefineMap<Imaging3DWorkspace>(
                    2,
                    "Evvovik.Business.Imaging3D.Imaging3DWorkspace",
                    false)
              .Prop<Imaging3DLayoutModus, Imaging3DLayoutModus>(instance => instance.Modus)
              .ActionTo(
                (meta, instance) => instance._restoreInfo.Modus =
                                      meta.GetValue(
                                        () => instance.Modus,
                                        MetaDataMapper,
                                        null))
              .ActionTo((meta, instance) => instance.RestoreWorkspace())
              .ActionFrom(
                (instance, meta) => meta.SetValue(
                  "Clipping3DInteraction",
                  "Map",
                  1,
                  instance.Interaction is Clipping3DInteraction))
              .ActionTo(
                (meta, instance) =>
                  {
                      // The interaction is switched only after RestoreWorkspace, so it acts on the
                      // rebuilt frames.
                      if (meta.GetValue<bool>("Clipping3DInteraction", null))
                      {
                          instance.SetInteraction(new Clipping3DInteraction());
                      }
                  });
        }

        private static void DefineMapV3()
        {
            // Like V2, plus the three filter mappings of the thin projection, ceph and panorama
            // kinds.
            MetaDataMapper.DefineMap<Imaging3DWorkspace>(3, "Evvovik.Business.Imaging3D.Imaging3DWorkspace", false)
              .Prop<Imaging3DLayoutModus, Imaging3DLayoutModus>(instance => instance.Modus)
              .Prop<BCGFilterMapping, BCGFilterMapping>(instance => instance.ThinProjectionMapping)
              .Prop<BCGFilterMapping, BCGFilterMapping>(instance => instance.CephMapping)
              .Prop<BCGFilterMapping, BCGFilterMapping>(instance => instance.PanoramaMapping)
              .ActionTo(
                (meta, instance) => instance._restoreInfo.Modus =
                                      meta.GetValue(
                                        () => instance.Modus,
                                        MetaDataMapper,
                                        null))
              .ActionTo(
                (meta, instance) =>
                  {
                      // Each mapping is prepared before the layout is rebuilt from the restored
                      // frames.
                      instance.ThinProjectionMapping.PrepareForSessionRestore();
                      instance.PanoramaMapping.PrepareForSessionRestore();
                      instance.CephMapping.PrepareForSessionRestore();
                      instance.RestoreWorkspace();
                  })
              .ActionFrom(
                (instance, meta) => meta.SetValue(
                  "Clipping3DInteraction",
                  "Map",
                  1,
                  instance.Interaction is Clipping3DInteraction))
              .ActionTo(
                (meta, instance) =>
                  {
                      if (meta.GetValue<bool>("Clipping3DInteraction", null))
                      {
                          instance.SetInteraction(new Clipping3DInteraction());
                      }
                  });
        }

        private static void DefineMapV4()
        {
            // Like V3, plus the Guid of the maximized frame.
            MetaDataMapper.DefineMap<Imaging3DWorkspace>(4, "Evvovik.Business.Imaging3D.Imaging3DWorkspace", true)
              .Prop<Imaging3DLayoutModus, Imaging3DLayoutModus>(instance => instance.Modus)
              .Prop<BCGFilterMapping, BCGFilterMapping>(instance => instance.ThinProjectionMapping)
              .Prop<BCGFilterMapping, BCGFilterMapping>(instance => instance.CephMapping)
              .Prop<BCGFilterMapping, BCGFilterMapping>(instance => instance.PanoramaMapping)
              .Prop<Guid?, Guid?>(instance => instance.MaximizedFrameGuid)
              .ActionTo(
                (meta, instance) =>
                  {
                      instance._restoreInfo.Modus =
                        meta.GetValue(
                          () => instance.Modus,
                          MetaDataMapper,
                          null);
                  })
              .ActionTo(
                (meta, instance) =>
                  {
                      instance.ThinProjectionMapping.PrepareForSessionRestore();
                      instance.PanoramaMapping.PrepareForSessionRestore();
                      instance.CephMapping.PrepareForSessionRestore();
                      instance.RestoreWorkspace();
                      // Read only after RestoreWorkspace has filled MediaFrames, because the frame
                      // is found by Guid among them. If no frame matches, MaximizedFrame becomes
                      // null and its Guid is cleared with it.
                      var maximizedFrameGuid = meta.GetValue<Guid?>(savedObject =>
                          savedObject.MaximizedFrameGuid);
                      if (maximizedFrameGuid != null)
                      {
                          instance.MaximizedFrame = instance.MediaFrames.FirstOrDefault(frame =>
                              frame.Guid == maximizedFrameGuid.Value);
                      }
                  })
              .ActionFrom(
                (instance, meta) => meta.SetValue(
                  "Clipping3DInteraction",
                  "Map",
                  1,
                  instance.Interaction is Clipping3DInteraction))
              .ActionTo(
                (meta, instance) =>
                  {
                      // Applied last, after the layout and maximized frame are restored; a false
                      // flag leaves the interaction unchanged.
                      if (meta.GetValue<bool>("Clipping3DInteraction", null))
                      {
                          instance.SetInteraction(new Clipping3DInteraction());
                      }
                  });
        }
    }
}
