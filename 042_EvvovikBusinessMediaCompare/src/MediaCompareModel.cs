/*
 * Runs a comparison workspace that shows several media frames side by side and keeps their view
 * settings in step. Media come in either as summary containers, which CreateFrames turns into new
 * frames, or as existing frames, which are copied. Both paths pass CanAdd's category, type, count
 * and creatability checks under _addLock and end in DoAdd. Three ThreadedPropertySynchronizer
 * instances carry changes between frames: one for image settings and the focus point, one for zoom
 * and panning, and one for 3D rotation. Zoom and panning are linked only after
 * InitializeZoomAndPanning has given every frame the reference frame's resolution, and
 * IsFocusSynchronized pauses or resumes all linked properties together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaCompare.Contracts;
using IMediaCompareModel = Evvovik.Business.MediaCompare.Contracts.IMediaCompareModel;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;
using MediaCompareResources = Evvovik.MediaCompare.Resources.Properties.Resources;
using CommonResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;

namespace Evvovik.Business.MediaCompare
{
    public class MediaCompareModel : DynamicMediaWorkspaceBase, IMediaCompareModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly ISplineComputationFactory _splineComputationFactory;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        private readonly IUserInputController _userInputController;
        private readonly IMediaFrameRegistrationAlgorithm _registrationAlgorithm;
        private readonly IMediaBaseModelToSummaryHelper _mediaBaseModelToSummaryHelper;
        private readonly Func<MediaCompareModel> _mediaCompareWorkspaceFactory;
        /// <summary>
        /// Carries Brightness, Contrast, Gamma and FocusPoint changes from one registered frame to
        /// the others. Frames join it through RegisterFrameForSynchronizationExceptZoomPanning.
        /// </summary>
        private readonly ThreadedPropertySynchronizer<IMediaFrameModel> _frameSynchronizer;
        /// <summary>
        /// Kept separate from _frameSynchronizer so that zoom and panning can be linked later than
        /// the other properties. InitializeZoomAndPanning adds frames here only after their zooms
        /// have been equalized.
        /// </summary>
        private readonly ThreadedPropertySynchronizer<IMediaFrameModel> _frameZoomPanningSynchronizer;
        /// <summary>
        /// Holds only frames that implement IMediaFrameVol3DModel, because only those have a
        /// Rotation to keep in step.
        /// </summary>
        private readonly ThreadedPropertySynchronizer<IMediaFrameVol3DModel> _frame3DSynchronizer;
        private readonly ILogger _logger;
        /// <summary>
        /// Maps one frame's focus point onto another frame during focus point synchronization. The
        /// constructor defines the spline-ROI and box-ROI pairs that DeltaMappingFocusPoint relies
        /// on.
        /// </summary>
        private readonly TypeMapper _mapper;
        /// <summary>
        /// Created once by Show and reused on every later Show. OnClosing unregisters it but does
        /// not clear the field.
        /// </summary>
        private LayoutableView _mediaCompareView;
        /// <summary>
        /// Backing field for the lazily loaded Configuration property. It stays null until a frame
        /// count check first needs the limits.
        /// </summary>
        private MediaCompareConfiguration _configuration;
        private bool _isFocusSynchronized;
        /// <summary>
        /// Source of the registration run in progress. It is null when no run is active, and it is
        /// guarded by _currentRegistrationAlgorithmCancellationSourceLock.
        /// </summary>
        private CancellationTokenSource _currentRegistrationAlgorithmCancellationSource;

        /// <summary>
        /// Registers version 1 of this type's metadata map through DefineMapV1.
        /// </summary>
        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        public MediaCompareModel(
            SidexisMediaWorkspaceBaseDIArgs workspaceBaseDiArgs,
            Func<MediaCompareModel> mediaCompareWorkspaceFactory,
            ILayoutManager layoutManager,
            Func<IProgressSequence> progressSequenceFactory,
            IViewsetQueryService viewsetQueryService,
            ISplineComputationFactory splineComputationFactory,
            IOwsEventAggregator eventAggregator,
            IOwsCategorizedConfiguration categorizedConfiguration,
            IMediaFrameVolProjectionMapper mediaFrameVolProjectionMapper,
            IUserInputController userInputController,
            IMediaFrameRegistrationAlgorithm registrationAlgorithm,
            IMediaManager mediaManager,
            ILoggerService loggerService,
            IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper) : base(workspaceBaseDiArgs,
                mediaFrameVolProjectionMapper,
                mediaManager,
                viewsetQueryService,
                eventAggregator,
                "CompareDesk",
                "Evvovik",
                MediaCompareResources.FriendlyTypeName)
        {
            // Plain dependency storage. The synchronizers and mapper built below need
            // _splineComputationFactory and _mapper before any frame is registered.
            _mediaCompareWorkspaceFactory = mediaCompareWorkspaceFactory;
            _userInputController = userInputController;
            _registrationAlgorithm = registrationAlgorithm;
            _mediaBaseModelToSummaryHelper = mediaBaseModelToSummaryHelper;
            _eventAggregator = eventAggregator;
            _categorizedConfiguration = categorizedConfiguration;
            _progressSequenceFactory = progressSequenceFactory;
            _splineComputationFactory = splineComputationFactory;
            _layoutManager = layoutManager;

            _logger = loggerService.GetLogger(GetType());
            // Focus synchronization starts switched on. UpdateUserSelectableSynchronization at the
            // end of the constructor reads this field to unpause every linked property.
            _isFocusSynchronized = true;
            _frameSynchronizer = new ThreadedPropertySynchronizer<IMediaFrameModel>(new PropertySynchronizer<IMediaFrameModel>(loggerService));
            _frameZoomPanningSynchronizer = new ThreadedPropertySynchronizer<IMediaFrameModel>(new PropertySynchronizer<IMediaFrameModel>(loggerService));
            _frame3DSynchronizer = new ThreadedPropertySynchronizer<IMediaFrameVol3DModel>(new PropertySynchronizer<IMediaFrameVol3DModel>(loggerService));

            // Image settings are linked by difference. If the source brightness moves from 10 to
            // 15, a target at 20 becomes 25 (see DeltaMappingScalar).
            _frameSynchronizer.AddSyncProperty(mediaFrameModel => mediaFrameModel.Brightness, DeltaMappingScalar);
            _frameSynchronizer.AddSyncProperty(mediaFrameModel => mediaFrameModel.Contrast, DeltaMappingScalar);
            _frameSynchronizer.AddSyncProperty(mediaFrameModel => mediaFrameModel.Gamma, DeltaMappingScalar);

            // Panning follows by vector difference, while zoom follows by ratio. A source zoom
            // going from 2 to 3 turns a target zoom of 4 into 6 (see FactorMappingScalar).
            _frameZoomPanningSynchronizer.AddSyncProperty(mediaFrameModel => mediaFrameModel.Panning, DeltaMappingVector);
            _frameZoomPanningSynchronizer.AddSyncProperty(mediaFrameModel => mediaFrameModel.Zoom, FactorMappingScalar);

            _frame3DSynchronizer.AddSyncProperty(mediaFrameVol3DModel => mediaFrameVol3DModel.Rotation, DeltaMappingRotation);

            // FocusPoint uses DeltaMappingFocusPoint, which ignores the passed values and
            // recomputes the target's focus point through _mapper.
            _frameSynchronizer.AddSyncProperty(mediaFrameModel => mediaFrameModel.FocusPoint, DeltaMappingFocusPoint);

            _mapper = new TypeMapper();
            // For spline-ROI frames, the horizontal offset is scaled by the ratio of the two
            // panorama curve lengths. A source curve 50 long and a target curve 100 long give
            // scaling 2. If either length is not positive, scaling stays 1.0.
            _mapper.DefineMap<IMediaFrameModelSplineRoiFocusPoint, IMediaFrameModelSplineRoiFocusPoint>()
                .Action((srcSplineFrame, dstSplineFrame) =>
                {
                    var scaling = 1.0;
                    var srcSplineLength = _splineComputationFactory.Create(srcSplineFrame.Volume.PanoramaCurve, 1.0).Length;
                    var dstSplineLength = _splineComputationFactory.Create(dstSplineFrame.Volume.PanoramaCurve, 1.0).Length;
                    if (srcSplineLength > 0 && dstSplineLength > 0)
                    {
                        scaling = dstSplineLength / srcSplineLength;
                    }
                    Logger.DebugFormat("Spline Coordinate scaling factor: {0}, src len: {1}, dst len: {2}", scaling, srcSplineLength, dstSplineLength);
                    var scaledPositionRoiProjected = CalculateNewRoiPosition(srcSplineFrame, dstSplineFrame, scaling);
                    dstSplineFrame.FocusPoint = dstSplineFrame.FocusPoint.ChangeRoiPosition(scaledPositionRoiProjected);
                });

            // Box-ROI frames keep their offsets unscaled, so they use a factor of 1.0.
            _mapper.DefineMap<IMediaFrameModelBoxRoiFocusPoint, IMediaFrameModelBoxRoiFocusPoint>().
                Action((srcBoxFrame, dstBoxFrame) =>
                {
                    var scaledPositionRoiProjected = CalculateNewRoiPosition(srcBoxFrame, dstBoxFrame, 1.0);
                    dstBoxFrame.FocusPoint = dstBoxFrame.FocusPoint.ChangeRoiPosition(scaledPositionRoiProjected);
                });

            // With _isFocusSynchronized true, this unpauses all seven linked properties before the
            // first frame is added.
            UpdateUserSelectableSynchronization();
        }

        /// <summary>
        /// Loads the station-specific configuration on first use and caches it for the lifetime of
        /// this instance. If loading throws OwsConfigurationErrorsException, a default
        /// configuration is created and stored, so later loads read that stored default.
        /// </summary>
        private MediaCompareConfiguration Configuration
        {
            get
            {
                if (_configuration is null)
                {
                    try
                    {
                        _configuration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<MediaCompareConfiguration>();
                    }
                    catch (OwsConfigurationErrorsException)
                    {
                        _configuration = new MediaCompareConfiguration();
                        _categorizedConfiguration.StoreStationSpecificConfigurationFor<MediaCompareConfiguration>(_configuration);
                    }
                }
                return _configuration;
            }
        }

        /// <summary>
        /// Accepts a batch only when all of these hold: it is not empty, the first item has a
        /// determinable frame type, that type's category fits the workspace, every item has the
        /// same type, the new total is within the configured limit, and the factory can create a
        /// frame for each item. The checks stop at the first failure.
        /// </summary>
        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
        {
            // Materializes the input once so that Count, First and the later enumerations do not
            // re-run a lazy query.
            var mediaSummaries = media as IList<IMediaSummaryContainer> ?? media.ToList();
            if (mediaSummaries.Count == 0)
            {
                return false;
            }
            if (!MediaFrameTypeConfiguration.TryDetermineMFType(mediaSummaries.First(), out var frameType))
            {
                return false;
            }

            var newCategory = CategorizeType(frameType);
            // An empty workspace, or one whose frames span both categories, yields Invalid here.
            // IsNewCategoryInvalid then treats it as open to any valid category.
            var workspaceCategory = CategorizeFrames(MediaFrames);

            if (IsNewCategoryInvalid(newCategory, workspaceCategory))
            {
                return false;
            }

            if (!AllAreOfMediaFrameType(mediaSummaries, frameType))
            {
                return false;
            }

            if (!CanAddFrameAmount(mediaSummaries.Count, newCategory))
            {
                return false;
            }

            if (!CanCreateFrames(mediaSummaries, frameType))
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Turns each incoming frame's media root into its summary container and drops roots that
        /// have no container. If no frame maps, the container overload sees an empty list and
        /// returns false.
        /// </summary>
        public override bool CanAdd(AddFramesContext addFramesContext)
        {
            var incomingMedia = addFramesContext.Frames.Select(frame => _mediaBaseModelToSummaryHelper.GetMediaContainerForRepresentative(frame.MediaRoot)).Where(mediaSummaryContainer => mediaSummaryContainer is not null);

            return CanAdd(incomingMedia);
        }

        /// <summary>
        /// Compares each container's determined type with the first item's type. The result of
        /// TryDetermineMFType is not checked, so only the out value is compared.
        /// </summary>
        private bool AllAreOfMediaFrameType(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers, MFType mediaFrameType)
        {
            return mediaSummaryContainers.All(mediaSummaryContainer =>
            {
                MediaFrameTypeConfiguration.TryDetermineMFType(mediaSummaryContainer, out var otherFrameType);
                return otherFrameType == mediaFrameType;
            });
        }

        /// <summary>
        /// Example: a Volume workspace rejects an Image batch, and an empty workspace (category
        /// Invalid) accepts either. A new category of Invalid is always rejected.
        /// </summary>
        private static bool IsNewCategoryInvalid(VisualizationCategory newCategory, VisualizationCategory workspaceCategory)
        {
            return newCategory == VisualizationCategory.Invalid || workspaceCategory != VisualizationCategory.Invalid && !(newCategory == workspaceCategory);
        }

        /// <summary>
        /// Returns a fresh workspace from the injected factory, not this instance.
        /// </summary>
        public IMediaWorkspaceModelInternal GetInstance()
        {
            return _mediaCompareWorkspaceFactory();
        }

        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            // Locking _addLock around the check and the add keeps two concurrent callers from both
            // passing the count limit before either has added its frames.
            var mediaSummaries = media as IList<IMediaSummaryContainer> ?? media.ToList();

            lock (_addLock)
            {
                if (!CanAdd(mediaSummaries))
                {
                    throw new OwsInvalidDataException("The provided data cannot be added to the workspace (" + LogicalTypeName + "): " + string.Join(", ", mediaSummaries));
                }

                if (!IsEnoughMemoryAvailableToOpenMedia(mediaSummaries))
                {
                    throw new OwsInsufficientMemoryException("Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " + string.Join(", ", mediaSummaries));
                }

                // Resolves each summary to its full media model by Guid. CreateFrames builds
                // frames from these models.
                var mediaModels = mediaSummaries.Select(mediaSummaryContainer => MediaManager.GetMediaModel<IMediaBaseModel>(mediaSummaryContainer.Info.Guid)).ToList();

                // User input stays locked while frames are created and added, so the frame
                // collection cannot be changed from the UI in the middle of the batch.
                using (_userInputController.LockWithProgress())
                {
                    var mediaFrameModels = CreateFrames(mediaModels);
                    DoAdd(mediaFrameModels, out frames);
                }

                // Runs after the frames are added, on the media models that were requested.
                MediaCheck.CheckAcquisitionWasInterrupted(mediaModels);
            }
            // With zero or one frame, synchronization is forced back on. The IsFocusSynchronized
            // setter refuses false in that state anyway.
            if (MediaFrames.Count <= 1)
            {
                IsFocusSynchronized = true;
            }
        }

        /// <summary>
        /// Adds copies of frames taken from elsewhere rather than the frames themselves, and is
        /// otherwise guarded like the summary overload.
        /// </summary>
        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            var mediaFrameModels = addFramesContext.Frames;
            frames = Enumerable.Empty<IMediaFrameModel>();

            lock (_addLock)
            {
                if (!CanAdd(addFramesContext))
                {
                    throw new OwsInvalidDataException($"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", mediaFrameModels)}");
                }

                if (!IsEnoughMemoryAvailableToOpenMedia(mediaFrameModels.Select(mediaFrameModel => mediaFrameModel.MediaRoot)))
                {
                    throw new OwsInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", mediaFrameModels.Select(mediaFrameModel => mediaFrameModel.MediaRoot))}");
                }

                var copiedFrames = new List<IMediaFrameModel>(mediaFrameModels.Count);

                foreach (var mediaFrameModel in mediaFrameModels)
                {
                    // Each copy keeps only its user-defined annotations. All others are removed
                    // and the factory's default annotations are added again.
                    var frameCopy = MediaFrameFactory.Copy(mediaFrameModel);
                    frameCopy.Annotations.Where(annotationModel => !annotationModel.IsUserDefinedAnnotation()).ToList().ForEach(annotationModel => frameCopy.RemoveAnnotation(annotationModel));
                    MediaFrameFactory.AddDefaultAnnotations(frameCopy);
                    copiedFrames.Add(frameCopy);
                }

                using (_userInputController.LockWithProgress())
                {
                    DoAdd(copiedFrames, out frames);
                }

                // Several copied frames can share one media root, so roots are reduced to distinct
                // Guids before the check.
                var toDistinct = copiedFrames.Select(mediaFrameModel => mediaFrameModel.MediaRoot).DistinctBy(mediaBaseModel => mediaBaseModel.Guid).ToList();
                MediaCheck.CheckAcquisitionWasInterrupted(toDistinct);
            }
            if (MediaFrames.Count <= 1)
            {
                IsFocusSynchronized = true;
            }
        }

        /// <summary>
        /// Executes the registration algorithm. <paramref name="continuationPerFrame"/> is called on every frame after the registration
        /// is done.
        /// </summary>
        private bool TryTriggerRegistrationAlgorithm(Action<IMediaFrameModel> continuationPerFrame)
        {
            // Snapshots the frames so that later changes to the workspace do not alter this run's
            // input.
            var toRegister = MediaFrames.ToList();

            if (_registrationAlgorithm.CanRegister(toRegister))
            {
                lock (_framesBeingRegistered)
                {
                    // If exactly the same frames, in the same order, are already being registered,
                    // no new run is started, and true is still returned.
                    if (toRegister.SequenceEqual(_framesBeingRegistered))
                    {
                        return true;
                    }
                    // The frames join the list that the final continuation of
                    // DoExecuteRegistrationAlgorithm walks. Each frame there gets
                    // continuationPerFrame before the list is cleared.
                    _framesBeingRegistered.AddRange(toRegister);
                }
                DoExecuteRegistrationAlgorithm(toRegister, continuationPerFrame);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Serializes the two Add overloads so that the CanAdd check and the add happen as one
        /// step.
        /// </summary>
        private readonly object _addLock = new object();
        private readonly object _currentRegistrationAlgorithmCancellationSourceLock = new object();

        /// <summary>
        /// Protected by _framesBeingRegistered.
        /// </summary>
        private readonly List<IMediaFrameModel> _framesBeingRegistered = new List<IMediaFrameModel>();

        /// <summary>
        /// If the algorithm is currently running, the current task is canceled and
        /// the algorithm reruns with the new frames to execute on.
        /// </summary>
        private void DoExecuteRegistrationAlgorithm(IEnumerable<IMediaFrameModel> toRegister, Action<IMediaFrameModel> continuationPerFrame)
        {
            // Cancels any earlier run before creating a new source. The field always names the
            // newest run, and OnClosing can cancel it.
            CancellationTokenSource cancellationSource;
            lock (_currentRegistrationAlgorithmCancellationSourceLock)
            {
                _currentRegistrationAlgorithmCancellationSource?.Cancel();
                _currentRegistrationAlgorithmCancellationSource = new CancellationTokenSource();
                cancellationSource = _currentRegistrationAlgorithmCancellationSource;
            }

            var task = _registrationAlgorithm.StartRegistration(toRegister, cancellationSource);

            // The three continuations use exclusive Only* options, so for any finished task
            // exactly one body runs and the other two end up canceled.
            var faultedContinuation = task.ContinueWith(task =>
                {
                    Logger.Warn("RegistrationTask has faulted. Exception: ", task.Exception);
                    _eventAggregator.GetEvent<ConfirmMessageEvent>().
                        Publish(new ConfirmMessage(CommonResources.ComparePlusAdjustmentFailed,
                            null, false));
                },
                TaskContinuationOptions.OnlyOnFaulted);

            var canceledContinuation = task.ContinueWith(task =>
                {
                    Logger.Info("RegistrationTask was canceled.");
                },
                TaskContinuationOptions.OnlyOnCanceled);

            var succeedContinuation = task.ContinueWith(task =>
                {
                    // Every pose must have roll, pitch and yaw inside -45..45 and X, Y and Z
                    // inside -100..100. A single pose with a yaw of 50 discards the whole result
                    // and shows the adjustment-failed message.
                    var framePoses = task.Result.FramePoses.ToList();
                    var mediaCompareFrames = MediaFrames.ToList();
                    var invalidPoses = framePoses.Where(r => !_autoAdjustmentValidOrientationRange.ContainsValue(r.Item2.Roll) ||
                        !_autoAdjustmentValidOrientationRange.ContainsValue(r.Item2.Pitch) ||
                        !_autoAdjustmentValidOrientationRange.ContainsValue(r.Item2.Yaw) ||
                        !_autoAdjustmentValidTranslationRange.ContainsValue(r.Item2.X) ||
                        !_autoAdjustmentValidTranslationRange.ContainsValue(r.Item2.Y) ||
                        !_autoAdjustmentValidTranslationRange.ContainsValue(r.Item2.Z)).ToList();
                    if (invalidPoses.Any())
                    {
                        Logger.Warn("The frame registration algorithm returned implausible values, registration result will not be used.");
                        _eventAggregator.GetEvent<ConfirmMessageEvent>().
                        Publish(new ConfirmMessage(CommonResources.ComparePlusAdjustmentFailed,
                            null, false));
                        foreach (var corruptedResultFrame in invalidPoses)
                        {
                            Logger.Warn("This registration result looks corrupted: " + corruptedResultFrame.Item2);
                        }
                    }
                    else
                    {
                        // Applies each pose to the workspace frame that is the same reference as
                        // the pose's frame. Only frames that implement IMediaFrameVolProjection
                        // receive the transformation matrix.
                        foreach (var framePose in framePoses)
                        {
                            var srcFrame = framePose.Item1;
                            foreach (var dstFrame in mediaCompareFrames.Where(mediaFrameModel => mediaFrameModel == srcFrame).OfType<VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameVolProjection>())
                            {
                                dstFrame.CustomVolumeViewTransformation = framePose.Item2.ToMatrix();
                            }
                        }
                    }
                },
                TaskContinuationOptions.OnlyOnRanToCompletion);

            // Waits for all three continuations, because canceled ones also count as finished.
            // Then it calls continuationPerFrame for every frame in _framesBeingRegistered, clears
            // that list and drops the cancellation source, so CanChangeMediaFrame allows type
            // changes again.
            Task.Factory.ContinueWhenAll(new[] { succeedContinuation, canceledContinuation, faultedContinuation }, task =>
            {
                lock (_framesBeingRegistered)
                {
                    foreach (var frameAtStart in _framesBeingRegistered)
                    {
                        continuationPerFrame(frameAtStart);
                    }
                    _framesBeingRegistered.Clear();
                }
                lock (_currentRegistrationAlgorithmCancellationSourceLock)
                {
                    _currentRegistrationAlgorithmCancellationSource = null;
                }
            });
        }
        /// <summary>
        /// Erases the frame registration if any.
        /// </summary>
        public void ResetFrameRegistration()
        {
            // Clearing CustomVolumeViewTransformation removes any pose set by the registration
            // run. Frames that are not volume projections are left unchanged.
            foreach (var frame in MediaFrames.OfType<VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameVolProjection>().ToList())
            {
                frame.CustomVolumeViewTransformation = null;
            }
        }

        /// <summary>
        /// The cast selects the two-argument Add overload. Because it is virtual, the call still
        /// dispatches to this class's override.
        /// </summary>
        public override void Add(IEnumerable<IMediaSummaryContainer> media)
        {
            ((MediaWorkspaceBase)this).Add(media, out var _);
        }

        /// <summary>
        /// Each removed frame leaves the collection and all synchronizers. A MediaFrameClosedEvent
        /// is then published carrying the Guids of the root's parent subtree, or of the root's own
        /// subtree when it has no parent.
        /// </summary>
        public override void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            var frameList = frames.ToList();

            using (_userInputController.LockWithProgress())
            {
                foreach (var mediaFrameModel in frameList)
                {
                    MediaFramesInternal.Remove(mediaFrameModel);
                    DeregisterFrameFromSynchronization(mediaFrameModel);

                    var idList = (mediaFrameModel.MediaRoot.ParentNode?.GetSelfAndAllChildrenModels() ?? mediaFrameModel.MediaRoot.GetSelfAndAllChildrenModels()).ToList();

                    var guidList = new List<Guid>();

                    foreach (var toBeRemovedIMediaBaseModel in idList)
                    {
                        guidList.Add(toBeRemovedIMediaBaseModel.Guid);
                    }
                    _eventAggregator.GetEvent<MediaFrameClosedEvent>().Publish(new MediaFrameClosedEventArgs(mediaFrameModel.MediaRoot.Guid, guidList));
                }

                // If the current frame was removed, the last remaining frame becomes current. When
                // nothing remains, LastOrDefault gives null.
                if (frameList.Contains(CurrentMediaFrame))
                {
                    var lastRemaining = MediaFrames.LastOrDefault(model => !frameList.Contains(model));
                    CurrentMediaFrame = lastRemaining;
                }

                // Zoom and panning are re-linked from scratch. The remaining frames are dropped
                // from that synchronizer and then re-added after their resolutions are equalized
                // to the new first frame.
                var frameModels = MediaFrames.ToList();

                foreach (var frameModel in frameModels)
                {
                    DeregisterFrameFromSynchronizationOnlyZoomPanning(frameModel);
                }

                InitializeZoomAndPanning(frameModels);
            }
            if (MediaFrames.Count <= 1)
            {
                IsFocusSynchronized = true;
            }
        }

        /// <summary>
        /// Returns no cost for media that CanAdd would reject. Otherwise it sums the factory's cost
        /// tokens for every media model, using the type new frames would get: the type of the first
        /// existing frame, or the default type of the first media.
        /// </summary>
        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaSummaries = media as IList<IMediaSummaryContainer> ?? media.ToList();

            if (!CanAdd(mediaSummaries))
            {
                return Enumerable.Empty<MemCostToken>();
            }

            var mediaModels = mediaSummaries.Select(mediaSummaryContainer => MediaManager.GetMediaModel<IMediaBaseModel>(mediaSummaryContainer.Info.Guid)).ToList();

            if (TryDetermineMFType(mediaModels, out var frameType))
            {
                return mediaModels.SelectMany(mediaBaseModel => MediaFrameFactory.CalcMemCostCreateFrame(mediaBaseModel, frameType));
            }

            return Enumerable.Empty<MemCostToken>();
        }

        /// <summary>
        /// Changes every frame in the workspace to newFrameType, not only frameToChange. All frames
        /// are unlinked first, so that rebuilding them does not pass values between half-changed
        /// frames.
        /// </summary>
        protected override void ChangeMediaFrameOverride(IMediaFrameModel frameToChange, MFType newFrameType)
        {
            var oldFrames = MediaFrames.ToList();

            using (_userInputController.LockWithProgress())
            {
                foreach (var prevFrame in oldFrames)
                {
                    DeregisterFrameFromSynchronization(prevFrame);
                }

                var newFrames = new List<IMediaFrameModel>();

                for (var index = 0; index < oldFrames.Count; index++)
                {
                    // The zoom initialization is armed just before the last frame changes.
                    // VisibleElementsChanged runs it once and then resets itself to a no-op, so a
                    // later visibility change does not reset zoom again.
                    if (index == oldFrames.Count - 1)
                    {
                        VisibleElementsChanged = () =>
                        {
                            InitializeZoomAndPanning(MediaFramesInternal.ToList());
                            VisibleElementsChanged = () => { };
                        };
                    }

                    newFrames.Add(DoChangeMediaFrame(oldFrames[index], newFrameType));
                }

                new UIDispatcherContext().ForceApplicationEvents();

                // Only the non-zoom synchronizers are joined here. Zoom and panning are linked by
                // the VisibleElementsChanged handler armed above.
                foreach (var newFrame in newFrames)
                {
                    RegisterFrameForSynchronizationExceptZoomPanning(newFrame);
                }
            }
        }

        /// <summary>
        /// Only the type requested for frameToChange matters. The answer is false when no volume
        /// projection frames exist, when all of them already have that type, or while a
        /// registration run holds frames. Otherwise every volume projection frame must be creatable
        /// in the new type.
        /// </summary>
        public override bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType)
        {
            if (frameToChange is null || !MediaFrames.Contains(frameToChange))
            {
                return false;
            }

            if (!MediaFrameTypeConfiguration.TryDetermineMFType(frameToChange.MediaRoot, newMediaFrameType, out var specificFrameType))
            {
                return false;
            }

            var framesVol = MediaFrames.OfType<VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameVolProjection>().ToList();

            if (!framesVol.Any() || framesVol.All(mediaFrameVolProjection => mediaFrameVolProjection.GetMFType() == specificFrameType))
            {
                return false;
            }

            lock (_framesBeingRegistered)
            {
                if (_framesBeingRegistered.Any())
                {
                    return false;
                }
            }

            return framesVol.All(mediaFrameVolProjection => MediaFrameFactory.CanCreateFrame(mediaFrameVolProjection.MediaRoot, specificFrameType));
        }

        /// <summary>
        /// The new frame takes the old frame's index inside one bulk change, so the collection
        /// changes only once.
        /// </summary>
        protected override void DoReplaceFrame(IMediaFrameModel oldFrame, IMediaFrameModel newFrame)
        {
            using (MediaFramesInternal.BeginBulkChange())
            {
                var index = MediaFramesInternal.IndexOf(oldFrame);

                MediaFramesInternal.Remove(oldFrame);
                MediaFramesInternal.Insert(index, newFrame);
            }
        }

        public override void OnClosing()
        {
            base.OnClosing();

            // Cancels a running registration so that it does not write transformations to a
            // closing workspace.
            lock (_currentRegistrationAlgorithmCancellationSourceLock)
            {
                if (_currentRegistrationAlgorithmCancellationSource != null)
                {
                    _currentRegistrationAlgorithmCancellationSource.Cancel();
                    _currentRegistrationAlgorithmCancellationSource = null;
                }
            }

            if (_mediaCompareView != null)
            {
                _layoutManager.TryUnregisterView(_mediaCompareView);
                UnregisterCommonCommands(_mediaCompareView);
            }
        }

        public void ToggleSynchronizeFocus()
        {
            IsFocusSynchronized = !IsFocusSynchronized;
        }

        /// <summary>
        /// Turning synchronization off is ignored when there is at most one frame. Turning it on is
        /// always accepted, and each accepted change calls UpdateUserSelectableSynchronization.
        /// </summary>
        public bool IsFocusSynchronized
        {
            get => _isFocusSynchronized;
            private set
            {
                if (value || MediaFrames.Count > 1)
                {
                    CompareSetRaiseProperty(ref _isFocusSynchronized, value, () => { }, UpdateUserSelectableSynchronization, () => IsFocusSynchronized);
                }
            }
        }

        /// <summary>
        /// A one-shot hook set by DoAdd and ChangeMediaFrameOverride. The view is expected to
        /// invoke it when its visible elements change, so that zoom and panning are initialized
        /// once the frames are shown.
        /// </summary>
        public Action VisibleElementsChanged { get; private set; }

        /// <summary>
        /// Restored frames are joined to every synchronizer at once, including zoom and panning.
        /// The one-shot hook is disarmed because no resolution equalization is wanted here.
        /// </summary>
        protected override void OnRestoredFramesAdded(IReadOnlyCollection<IMediaFrameModel> validFrames)
        {
            VisibleElementsChanged = () => { };

            foreach (var mediaFrameModel in validFrames)
            {
                RegisterFrameForSynchronization(mediaFrameModel);
            }
        }

        /// <summary>
        /// The view is built once and registered with the layout manager, together with the common
        /// commands, on every call.
        /// </summary>
        public override void Show()
        {
            if (_mediaCompareView is null)
            {
                _mediaCompareView =
                    _layoutManager.CreateLayoutableView<IMediaCompareView, IMediaCompareViewModel, IMediaCompareModel>(
                            ContextCategory.MediaCompareWorkspace, this, null);
                _mediaCompareView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, MediaCompareResources.HelpTitle, "");
            }
            _layoutManager.RegisterView(_mediaCompareView);
            RegisterCommonCommands(_mediaCompareView);
        }

        #region Private Methods

        /// <summary>
        /// Any frame type other than a raster image counts as a volume.
        /// </summary>
        private VisualizationCategory CategorizeType(MFType type)
        {
            if (type is MFTypeRasterImage)
            {
                return VisualizationCategory.Image;
            }
            return VisualizationCategory.Volume;
        }

        /// <summary>
        /// Returns the single category shared by all frames. An empty sequence or a mix of
        /// categories gives Invalid.
        /// </summary>
        private VisualizationCategory CategorizeFrames(IEnumerable<IMediaFrameModel> frames)
        {
            var toBeAddedVisualizationCategories = frames.Select(mediaFrameModel => CategorizeType(mediaFrameModel.GetMFType())).Distinct().ToList();

            if (toBeAddedVisualizationCategories.Count == 1)
            {
                return toBeAddedVisualizationCategories.First();
            }

            return VisualizationCategory.Invalid;
        }

        /// <summary>
        /// Example: with 2 frames open, 3 new ones and a limit of 4, the total of 5 exceeds the
        /// limit and the add is refused. A total of 0 is also refused.
        /// </summary>
        private bool CanAddFrameAmount(int count, VisualizationCategory compareCategory)
        {
            var mediaFramesCount = MediaFrames.Count + count;

            if (compareCategory == VisualizationCategory.Invalid)
            {
                return false;
            }
            var maxNumberForCategory = compareCategory == VisualizationCategory.Volume ? Configuration.MaxVolumeItemsCount : Configuration.MaxNonVolumeItemsCount;

            return mediaFramesCount > 0 && mediaFramesCount <= maxNumberForCategory;
        }

        private bool CanCreateFrames(IEnumerable<IMediaSummaryContainer> mediaSummaries, MFType frameType)
        {
            return mediaSummaries.All(mediaSummaryContainer => MediaFrameFactory.CanCreateFrame(mediaSummaryContainer, frameType));
        }

        /// <summary>
        /// An existing first frame fixes the type for all new frames, so every frame in the
        /// workspace stays the same kind. Without one, the first media's default type is used.
        /// Callers reach this method only after CanAdd has rejected empty input.
        /// </summary>
        private bool TryDetermineMFType(IEnumerable<IMediaBaseModel> media, out MFType projectionHint)
        {
            var mediaList = media as IList<IMediaBaseModel> ?? media.ToList();

            var existingCopiedFrame = MediaFrames.FirstOrDefault();
            if (existingCopiedFrame is not null)
            {
                projectionHint = existingCopiedFrame.GetMFType();
                return true;
            }
            if (!MediaFrameTypeConfiguration.TryDetermineMFType(mediaList.First(), out var defaultType))
            {
                projectionHint = null;
                return false;
            }
            projectionHint = defaultType;
            return true;
        }

        /// <summary>
        /// A frame that fails with OwsBaseException is logged, reported to the user and skipped, so
        /// the returned list can be shorter than the input. Progress counts from 1 to the number of
        /// media.
        /// </summary>
        private IEnumerable<IMediaFrameModel> CreateFrames(IEnumerable<IMediaBaseModel> media)
        {
            var mediaModelList = media as IList<IMediaBaseModel> ?? media.ToList();
            var mediaFrameModels = new List<IMediaFrameModel>();

            if (!TryDetermineMFType(mediaModelList, out var projectionHint))
            {
                throw new OwsInvalidOperationException(
                    "Cannot create frames for media " + string.Join(",", mediaModelList));
            }

            using (var progressSequence = _progressSequenceFactory())
            {
                var currentProgress = 1;
                progressSequence.PublishStart(MediaCompareResources.ProgressLoadingMedia, 0f, 0f, mediaModelList.Count);

                foreach (var mediaModel in mediaModelList)
                {
                    progressSequence.LongDescription = string.Format("{0} {1} / {2} : {3}", MediaCompareResources.ProgressLoadingMedia, currentProgress, mediaModelList.Count, mediaModel.Name ?? mediaModel.Guid.ToString());
                    progressSequence.PublishProgress(currentProgress++);
                    try
                    {
                        var mediaFrameModel = MediaFrameFactory.CreateFrame(mediaModel, projectionHint);
                        // Gives each new frame a starting focus point before DoAdd possibly
                        // replaces it with the first existing frame's position.
                        ApplyFocusPoint(mediaFrameModel);
                        mediaFrameModels.Add(mediaFrameModel);
                    }
                    catch (OwsBaseException e)
                    {
                        Logger.Error(
                            string.Format(CultureInfo.InvariantCulture,
                                "Couldn't construct media frame for media with Guid={0}.",
                                mediaModel.Guid), e);
                        _eventAggregator.GetEvent<ConfirmMessageEvent>().
                            Publish(new ConfirmMessage(
                                string.Format(CultureInfo.InvariantCulture,
                                    MediaCompareResources.ErrDisplayingMedia, mediaModel.Name,
                                    mediaModel.MediaDescriptor.Category, e.Message), null, false));
                    }
                }
            }

            return mediaFrameModels;
        }

        /// <summary>
        /// Existing frames are unlinked first, so that copying settings into the new frames does
        /// not travel back to them. Afterwards all frames are re-linked except for zoom and
        /// panning.
        /// </summary>
        private void DoAdd(IEnumerable<IMediaFrameModel> frames, out IEnumerable<IMediaFrameModel> addedFrames)
        {
            var framesList = frames.ToList();
            foreach (var mediaFrameModel in MediaFrames.ToList())
            {
                DeregisterFrameFromSynchronization(mediaFrameModel);
            }

            using (_userInputController.LockWithProgress())
            {
                framesList.ForEach(mediaFrameModel => mediaFrameModel.Padding = 6);

                // Captured before any frame is added, so it is the first pre-existing frame, or
                // null for an empty workspace. Each new frame copies its settings from it.
                var prevFrame = MediaFramesInternal.FirstOrDefault();

                using (var progressSequence = _progressSequenceFactory())
                {
                    var newFrames = new List<IMediaFrameModel>();

                    progressSequence.PublishStart(
                        CommonResources.Progress_PreparingDisplay,
                        0f, 0f, framesList.Count);

                    var framesAdded = 0;

                    foreach (var currentMediaFrame in framesList)
                    {
                        try
                        {
                            // Arms the one-shot zoom initialization before the last frame is
                            // added. An empty list never arms it.
                            if (framesAdded == framesList.Count - 1)
                            {
                                VisibleElementsChanged = () =>
                                {
                                    InitializeZoomAndPanning(MediaFramesInternal.ToList());
                                    VisibleElementsChanged = () => { };
                                };
                            }

                            MediaFramesInternal.Add(currentMediaFrame);

                            // Only frames the collection really holds after Add count as new, are
                            // returned, and become current.
                            if (MediaFramesInternal.Contains(currentMediaFrame))
                            {
                                newFrames.Add(currentMediaFrame);

                                CurrentMediaFrame = currentMediaFrame;
                            }
                        }
                        catch (OwsBaseException e)
                        {
                            Logger.Error(
                                string.Format("Couldn't construct media frame for media with ID={0}.",
                                    currentMediaFrame.MediaRoot.Guid), e);
                            _eventAggregator.GetEvent<ConfirmMessageEvent>().
                                Publish(new ConfirmMessage(
                                    string.Format(MediaCompareResources.ErrDisplayingMedia,
                                        currentMediaFrame.MediaRoot.Name,
                                        currentMediaFrame.MediaRoot.MediaDescriptor.Category, e.Message), null, false));
                        }
                        finally
                        {
                            // The finally block counts every frame, even a failed one, so the
                            // progress always reaches the total and the last-frame check above
                            // stays aligned.
                            progressSequence.PublishProgress(++framesAdded);
                        }
                    }

                    foreach (var newFrame in newFrames)
                    {
                        PushPropertiesToFrame(prevFrame, newFrame);
                    }

                    foreach (var frameRefCopy in MediaFrames)
                    {
                        RegisterFrameForSynchronizationExceptZoomPanning(frameRefCopy);
                    }

                    // Clears the values stored by the projection mapper once every frame has been
                    // added and linked.
                    MediaFrameVolProjectionMapper.ClearStoredPropertyValues();
                    new UIDispatcherContext().ForceApplicationEvents();

                    addedFrames = newFrames;
                }
            }
        }

        /// <summary>
        /// Does nothing for an empty list. Adapting the reference frame is done after the zoom and
        /// pan link is made, so that the synchronizer can pass its new zoom and panning on to the
        /// other frames.
        /// </summary>
        private void InitializeZoomAndPanning(List<IMediaFrameModel> frames)
        {
            var referenceFrame = frames.FirstOrDefault();
            if (referenceFrame is null)
            {
                return;
            }

            SetAllFramesToSameResolution(referenceFrame, frames.Skip(1));

            frames.ForEach(RegisterFrameForSynchronizationOnlyZoomPanning);

            referenceFrame.Adapt(FrameAdaptMode.PanAndZoom);
        }

        /// <summary>
        /// Example: a frame at zoom 1 with resolution 0.2, set against a reference resolution of
        /// 0.1, becomes zoom 2. The first frame passed in is the reference and is not changed.
        /// </summary>
        private static void SetAllFramesToSameResolution(IMediaFrameModel referenceFrame, IEnumerable<IMediaFrameModel> frames)
        {
            foreach (var currentMediaFrame in frames)
            {
                // A frame's resolution is inversely proportional to its zoom, so this zoom gives it
                // the reference frame's resolution.
                currentMediaFrame.Zoom = currentMediaFrame.Zoom * currentMediaFrame.Resolution / referenceFrame.Resolution;
            }
        }

        /// <summary>
        /// With a source, the copy takes its panning, image settings and focus position. Without
        /// one, it gets a computed default focus point. A 3D copy takes the source's rotation when
        /// the source is also 3D, and zero rotation otherwise.
        /// </summary>
        private static void PushPropertiesToFrame(IMediaFrameModel source, IMediaFrameModel frameCopy)
        {
            if (source is not null)
            {
                frameCopy.Panning = source.Panning;
                frameCopy.Brightness = source.Brightness;
                frameCopy.Contrast = source.Contrast;
                frameCopy.Gamma = source.Gamma;
                frameCopy.SetPosition(source.FocusPoint.Position);
            }
            else
            {
                ApplyFocusPoint(frameCopy);
            }

            if (frameCopy is IMediaFrameVol3DModel mediaVol && source is IMediaFrameVol3DModel mediaVolPrev)
            {
                mediaVol.Rotation = mediaVolPrev.Rotation;
            }
            else if (frameCopy is IMediaFrameVol3DModel mediaVol3DTmp)
            {
                mediaVol3DTmp.Rotation = new Rotation(0, 0, 0);
            }
        }

        /// <summary>
        /// The default is the origin. A 3D frame whose volume has a panorama curve instead gets the
        /// position of a spline-ROI focus point built on that curve.
        /// </summary>
        private static void ApplyFocusPoint(IMediaFrameModel frame)
        {
            var position = default(Point3D);
            if (frame is IMediaFrameVol3DModel mediaFrame &&
                mediaFrame.Volume?.PanoramaCurve is not null)
            {
                IOwsFocusPoint focusPoint = new SplineRoiFocusPoint().ChangeRegionOfInterest(mediaFrame.Volume.PanoramaCurve);
                position = focusPoint.Position;
            }
            frame.SetPosition(position);
        }

        private void DeregisterFrameFromSynchronizationExceptZoomPanning(IMediaFrameModel mediaFrameModel)
        {
            _logger.Debug("_frameSynchronizer.Remove");
            _frameSynchronizer.Remove(mediaFrameModel);

            if (mediaFrameModel is IMediaFrameVol3DModel mediaFrameVol3DModel)
            {
                _logger.Debug("_frame3DSynchronizer.Remove");
                _frame3DSynchronizer.Remove(mediaFrameVol3DModel);
            }
        }

        private void DeregisterFrameFromSynchronizationOnlyZoomPanning(IMediaFrameModel frame)
        {
            _logger.Debug("_frameZoomPanningSynchronizer.Remove");
            _frameZoomPanningSynchronizer.Remove(frame);
        }

        private void DeregisterFrameFromSynchronization(IMediaFrameModel frame)
        {
            DeregisterFrameFromSynchronizationExceptZoomPanning(frame);
            DeregisterFrameFromSynchronizationOnlyZoomPanning(frame);
        }

        /// <summary>
        /// Besides linking the frame, this records its current ROI position.
        /// CalculateNewRoiPosition uses that record as the frame's baseline.
        /// </summary>
        private void RegisterFrameForSynchronizationExceptZoomPanning(IMediaFrameModel frameRefCopy)
        {
            _logger.Debug("_frameSynchronizer.Add");
            _frameSynchronizer.Add(frameRefCopy);
            if (frameRefCopy is IMediaFrameVol3DModel mediaFrameVol3DModel)
            {
                _logger.Debug("_frame3DSynchronizer.Add");
                _frame3DSynchronizer.Add(mediaFrameVol3DModel);
            }
            StoreFocusPointRoiPos(frameRefCopy);
        }

        private void RegisterFrameForSynchronizationOnlyZoomPanning(IMediaFrameModel frame)
        {
            _logger.Debug("_frameZoomPanningSynchronizer.Add");
            _frameZoomPanningSynchronizer.Add(frame);
        }

        private void RegisterFrameForSynchronization(IMediaFrameModel frame)
        {
            RegisterFrameForSynchronizationExceptZoomPanning(frame);
            RegisterFrameForSynchronizationOnlyZoomPanning(frame);
        }

        /// <summary>
        /// Scales by ratio: a source going from 2 to 3 turns 4 into 6. An old source value of 0
        /// makes the double division give infinity or NaN.
        /// </summary>
        private static double FactorMappingScalar(IMediaFrameModel src, IMediaFrameModel dst, double oldSrcValue, double newSrcValue, double oldDestValue)
        {
            var factor = newSrcValue / oldSrcValue;
            return oldDestValue * factor;
        }
        private static double DeltaMappingScalar(IMediaFrameModel src, IMediaFrameModel dst, double oldSrcValue, double newSrcValue, double oldDestValue)
        {
            var delta = newSrcValue - oldSrcValue;
            return oldDestValue + delta;
        }
        private static Vector DeltaMappingVector(IMediaFrameModel src, IMediaFrameModel dst, Vector oldSrcValue, Vector newSrcValue, Vector oldDestValue)
        {
            var delta = newSrcValue - oldSrcValue;
            return oldDestValue + delta;
        }
        /// <summary>
        /// Treats U, V and Z as vector components and adds the source's change. Source (10,0,0) to
        /// (15,5,0) moves target (20,0,0) to (25,5,0). Angles are not wrapped.
        /// </summary>
        private static Rotation DeltaMappingRotation(IMediaFrameModel src, IMediaFrameModel dst, Rotation oldSrcValue, Rotation newSrcValue, Rotation oldDestValue)
        {
            var old = new Vector3D(oldSrcValue.U, oldSrcValue.V, oldSrcValue.Z);
            var next = new Vector3D(newSrcValue.U, newSrcValue.V, newSrcValue.Z);
            var destination = new Vector3D(oldDestValue.U, oldDestValue.V, oldDestValue.Z);
            var movement = next - old;
            var newDst = destination + movement;
            return new Rotation(newDst.X, newDst.Y, newDst.Z);
        }
        /// <summary>
        /// Relies on the _mapper actions, which set dstFrame.FocusPoint from the source's current
        /// position. The old and new values passed in are not used.
        /// </summary>
        private IOwsFocusPoint DeltaMappingFocusPoint(IMediaFrameModel srcFrame, IMediaFrameModel dstFrame, IOwsFocusPoint oldSrcValue, IOwsFocusPoint newSrcValue, IOwsFocusPoint oldDestValue)
        {
            return _mapper.Map(srcFrame, dstFrame).FocusPoint;
        }
        /// <summary>
        /// Keeps the offset between the two frames that existed when their baselines were stored.
        /// Source baseline (10,0,0), target baseline (12,1,0) and source now at (15,3,0) with
        /// scaling 2 give (15+2*2, 3+1, 0) = (19,4,0). Only X is scaled.
        /// </summary>
        private Point3D CalculateNewRoiPosition(IMediaFrameModel srcFrame, IMediaFrameModel dstFrame, double xScaling)
        {
            var srcSnap = srcFrame.Mixin().Get<FocusPointRoiPosOnSyncStart>();
            var dstSnap = dstFrame.Mixin().Get<FocusPointRoiPosOnSyncStart>();

            var delta = dstSnap.RoiPos - srcSnap.RoiPos;
            Logger.DebugFormat("Synchronizing Focus Point: Frame {0}, Roi Position {1}, initial RoiPos {2} => Frame {3}, initial RoiPos {4} (delta {5}).",
                    srcFrame.Guid, srcFrame.FocusPoint.RoiPosition, srcSnap.RoiPos, dstFrame.Guid, dstSnap.RoiPos, delta);
            return srcFrame.FocusPoint.RoiPosition + new Vector3D(delta.X * xScaling, delta.Y, delta.Z);
        }

        /// <summary>
        /// Switching synchronization on first re-records every frame's ROI position, so the offsets
        /// at that moment become the new baselines. Each linked property is then paused when
        /// synchronization is off and resumed when it is on.
        /// </summary>
        private void UpdateUserSelectableSynchronization()
        {
            if (_isFocusSynchronized)
            {
                foreach (var mediaFrameModel in MediaFrames)
                {
                    StoreFocusPointRoiPos(mediaFrameModel);
                }
            }

            _frameZoomPanningSynchronizer.PauseSyncProperty(mediaFrameModel => mediaFrameModel.Panning, !_isFocusSynchronized);
            _frameZoomPanningSynchronizer.PauseSyncProperty(mediaFrameModel => mediaFrameModel.Zoom, !_isFocusSynchronized);
            _frameSynchronizer.PauseSyncProperty(mediaFrameModel => mediaFrameModel.Brightness, !_isFocusSynchronized);
            _frameSynchronizer.PauseSyncProperty(mediaFrameModel => mediaFrameModel.Contrast, !_isFocusSynchronized);
            _frameSynchronizer.PauseSyncProperty(mediaFrameModel => mediaFrameModel.Gamma, !_isFocusSynchronized);
            _frameSynchronizer.PauseSyncProperty(mediaFrameModel => mediaFrameModel.FocusPoint, !_isFocusSynchronized);
            _frame3DSynchronizer.PauseSyncProperty(mediaFrameVol3DModel => mediaFrameVol3DModel.Rotation, !_isFocusSynchronized);
        }

        /// <summary>
        /// Replaces any earlier snapshot on the frame, since the mixin holds one
        /// FocusPointRoiPosOnSyncStart per frame.
        /// </summary>
        private void StoreFocusPointRoiPos(IMediaFrameModel mediaFrameModel)
        {
            var snapshot = new FocusPointRoiPosOnSyncStart
            {
                RoiPos = mediaFrameModel.FocusPoint.RoiPosition
            };
            this.Logger.DebugFormat("Activating Focus Point Sync: Frame {0} has Roi Position {1}, Position {2}.", mediaFrameModel.Guid, snapshot.RoiPos, mediaFrameModel.FocusPoint.Position);
            mediaFrameModel.Mixin().Set(snapshot);
        }

        #endregion Private Methods


        #region IViewFocusStateProvider Members

        /// <summary>
        /// A view state applies only when its media is the current frame's root.
        /// </summary>
        public bool CanSetViewFocus(ViewFocusState info)
        {
            return CurrentMediaFrame is not null && CurrentMediaFrame.MediaRoot == info.MediaBaseModel;
        }

        public void SetViewFocus(ViewFocusState info)
        {
            if (!CanSetViewFocus(info))
            {
                throw new OwsInvalidOperationException("Cannot restore finding view state.");
            }

            // An unknown persistence ID is only logged. The saved focus and zoom are still
            // restored on the current frame type.
            if (MFTypes.TryGetByPersistenceID(info.LogicalViewTypeName, out var mfType))
            {
                if (CurrentMediaFrame.GetMFType() != mfType)
                {
                    // Goes through the base class's ChangeMediaFrame, which in this class changes
                    // every frame, not only the current one.
                    ChangeMediaFrame(CurrentMediaFrame, mfType);
                }
            }
            else
            {
                Logger.DebugFormat("Could not restore media frame type from name: '{0}'", info.LogicalViewTypeName);
            }
            
            CurrentMediaFrame.SetDisplayFocus(info.DisplayFocus);
            CurrentMediaFrame.SetBoundedZoom(info.Zoom);
            // The clipping plane is restored only when the saved metadata marks a 3D clipping
            // interaction and the current frame is 3D.
            if (info.AdditionalMetaData.GetValue<bool>("Clipping3DInteraction") && CurrentMediaFrame is IMediaFrameVol3DModel)
            {
                RestoreClippingPlane(info.AdditionalMetaData, (IMediaFrameVol3DModel)CurrentMediaFrame);
            }
        }

        /// <summary>
        /// Returns null when no frame is current. The clipping plane is saved only while the active
        /// interaction is a Clipping3DInteraction on a 3D frame.
        /// </summary>
        public ViewFocusState GetViewFocus()
        {
            var currMediaFrame = CurrentMediaFrame;
            if (currMediaFrame is null)
            {
                return null;
            }
            var result = new ViewFocusState(currMediaFrame.MediaRoot, currMediaFrame.GetMFType().PersistenceID,
                LogicalTypeName, currMediaFrame.FocusPoint.Position,
                currMediaFrame.DisplayFocus, currMediaFrame.Zoom);
            if (Interaction is Clipping3DInteraction && currMediaFrame is IMediaFrameVol3DModel)
            {
                StoreClippingPlane(result, (IMediaFrameVol3DModel)currMediaFrame);
            }
            return result;
        }
        #endregion

        private static void DefineMapV1()
        {
            MetaDataMapper.DefineMap<MediaCompareModel>(1, typeof(MediaCompareModel).FullName, true);
        }
        
        /// <summary>
        /// Plausibility limits for registration poses. Orientation applies to roll, pitch and yaw,
        /// and translation to X, Y and Z. One value outside them rejects the whole registration
        /// result.
        /// </summary>
        private static readonly Range<double> _autoAdjustmentValidOrientationRange = Range.Of<double>(-45, 45);
        private static readonly Range<double> _autoAdjustmentValidTranslationRange = Range.Of<double>(-100, 100);
    }
}
