/*
 * Validates media or existing frames and adds them to a compare workspace. The two overloads that
 * do the work both run inside a shared lock: they check acceptance and free memory, create or
 * obtain frames, and pass them to DoAdd while user input is locked behind a progress indicator.
 * After adding, both force focus synchronization on while the workspace holds at most one frame.
 * CanAdd accepts media only if it is non-empty and the frame type is read from the first item. The
 * batch must fit the category of the frames already present, share one type, respect the
 * configured frame count and be creatable. CalcAddMemCost reuses the same checks to estimate
 * memory tokens without adding anything.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Tasks;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using VelnoLin.Utils;
using Evvovik.Business.MediaCompare.Contracts;
using Evvovik.MediaCompare.Resources;
using Evvovik.Presentation.MediaCompare;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using IOwsLogger = VelnoLin.Fundamentals.Logging.Contracts.ILogger;
using LogLevel = VelnoLin.Fundamentals.Logging.Contracts.LogLevel;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;

namespace Evvovik.Business.MediaCompare
{
    /// <summary>
    /// Model object for the Media Compare Module.
    /// Keeps the logic for handling the captured frames.
    /// </summary>
    public partial class MediaCompareModel : DynamicMediaWorkspaceBase, IMediaWorkspacePrototype, IViewFocusStateProvider
    {
        /// <summary>
        /// Spans the whole double range, so no finite orientation value lies outside it.
        /// </summary>
        private static readonly Range<double> _autoAdjustmentValidOrientationRange = new Range<double>(Double.MinValue, Double.MaxValue);
        /// <summary>
        /// Lower bound of 450 with no upper limit, so a value of 449 falls outside this range and
        /// 450 or more falls inside.
        /// </summary>
        private static readonly Range<double> _autoAdjustmentValidTranslationRange = new Range<double>(450, Double.MaxValue);

        #region fields
        private readonly object _currentRegistrationAlgorithmCancellationSourceLock = new();
        /// <summary>
        /// Held by both frame-adding overloads, so the checks, frame creation, DoAdd and the
        /// acquisition check of one call cannot interleave with another call.
        /// </summary>
        private readonly object _addLock = new();

        private readonly Func<MediaCompareViewModel> _mediaCompareViewModelFactory;
        private readonly ThreadedPropertySynchronizer<IMediaFrameVol3DModel> _frame3DSynchronizer;
        private readonly ThreadedPropertySynchronizer<IMediaFrameModel> _frameSynchronizer;
        private readonly ThreadedPropertySynchronizer<IMediaFrameModel> _frameZoomPanningSynchronizer;
        private readonly TypeMapper _mapper;
        private readonly IMediaBaseModelToSummaryHelper _mediaBaseModelToSummaryHelper;
        private readonly Func<IProgressSequence> _progressSequenceFactory;

        private IClosable _compareViewModel;
        private readonly IMediaFrameRegistrationAlgorithm _registrationAlgorithm;
        private readonly MediaCompareConfiguration _configuration;
        /// <summary>
        /// Declared with new, so code in this class uses this list and not the inherited member of
        /// the same name.
        /// </summary>
        private new readonly List<IMediaFrameModel> _framesBeingRegistered = new();
        private readonly ILayoutManager _layoutManager;
        /// <summary>
        /// Also hides an inherited member, so _logger here refers to this field.
        /// </summary>
        private new readonly IOwsLogger _logger;
        private readonly Func<MediaCompareModel> _mediaCompareWorkspaceFactory;
        private CancellationTokenSource _currentRegistrationAlgorithmCancellationSource;
        private bool _isFocusSynchronized;
        private LayoutableView _mediaCompareView;
        private LayoutableView _mediaGallery;
        private Action visibleElementsAction;
        private readonly IUserInputController _userInputController;

        public Action VisibleElementsChanged { get => visibleElementsAction; private set => visibleElementsAction = value; }

        public bool IsFocusSynchronized
        {
            get => _isFocusSynchronized;
            private set
            {
                // A request to turn synchronization off is ignored while the workspace holds zero
                // or one frame. Turning it on always reaches the setter call below.
                if (!value && MediaFrames.Count <= 1)
                    return;

                this.CompareSetRaiseProperty(ref _isFocusSynchronized,
                    value,
                    ReEvaluateVoi3DRelationsFireAndForgetAsync,
                    UpdateUserSelectableSynchronization,
                    () => IsFocusSynchronized);
            }
        }
        #endregion

        #region add
        /// <summary>
        /// Adds media data to the model by converting it to a displayable image format
        /// </summary>
        /// <param name="media">the medias</param>
        /// <param name="frames">the created frames as output</param>
        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            // Materializes the sequence once, so CanAdd, the memory check and the error messages
            // all see the same items instead of re-running a lazy query.
            var mediaList = media as IList<IMediaSummaryContainer> ?? media.ToList();

            lock (_addLock)
            {
                if (!CanAdd(mediaList))
                    throw new OwsInvalidDataException($"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", mediaList)}");

                if (!IsEnoughMemoryAvailableToOpenMedia(mediaList))
                    throw new OwsInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", mediaList)}");

                // Only the MediaBase of each container is needed from here on, for frame creation
                // and the acquisition check.
                var mediaBaseList = mediaList.Select(x => x.MediaBase).ToList();

                // The using block releases the input lock even if CreateFrames or DoAdd throws.
                using (_userInputController.LockWithProgress())
                {
                    var newFrames = CreateFrames(mediaBaseList);
                    DoAdd(newFrames, out frames);
                }

                // Runs after user input is unlocked but still inside _addLock.
                MediaCheck.CheckAcquisitionWasInterrupted(mediaBaseList);
            }

            // Evaluated outside _addLock. Adding the first media to an empty workspace leaves a
            // count of 1, so IsFocusSynchronized becomes true, a value the setter always accepts.
            if (MediaFrames.Count <= 1)
                IsFocusSynchronized = true;
        }

        /// <inheritdoc />
        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            var frameModels = addFramesContext.Frames;
            // Gives the out parameter a value before DoAdd assigns the frames actually added.
            frames = Enumerable.Empty<IMediaFrameModel>();

            lock (_addLock)
            {
                if (!CanAdd(addFramesContext))
                    throw new OwsInvalidDataException($"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", frameModels)}");

                // The memory check is done on the MediaBase objects behind the incoming frames,
                // the same measure the media overload uses.
                if (!IsEnoughMemoryAvailableToOpenMedia(frameModels.Select(x => x.MediaBase).ToList()))
                    throw new OwsInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", frameModels.Select(x => x.MediaBase))}");

                var newFrames = new List<IMediaFrameModel>(frameModels.Count());

                foreach (var frame in frameModels)
                {
                    IMediaFrameModel frameCopy;
                    // Incoming frames are not added as they are; the object returned by
                    // CopyFrameAndLinkedReferences is what gets added.
                    frameCopy = (IMediaFrameModel)_frameFactory.CopyFrameAndLinkedReferences(frame);

                    // Annotations whose configuration makes the individual frame the data owner
                    // are re-pointed to frameCopy. Annotations with any other ownership strategy
                    // keep their current owner.
                    frameCopy.Annotations.Where(x => x.AnnotationConfiguration.DataOwnerStrategy == AnnotationDataOwnerStrategy.IndividualFrame)
                        .ForEach(x => x.DataOwner = frameCopy);

                    // Default annotations are added after the ownership re-pointing, so only
                    // annotations carried over from the source frame are affected by that step.
                    _frameFactory.AddDefaultAnnotations(frameCopy);

                    newFrames.Add(frameCopy);
                }

                using (_userInputController.LockWithProgress())
                {
                    DoAdd(newFrames, out frames);
                }

                // Distinct is used because several frames can share one MediaBase, so each media
                // is checked only once.
                var mediaBaseList = newFrames.Select(x => x.MediaBase).Distinct().ToList();
                MediaCheck.CheckAcquisitionWasInterrupted(mediaBaseList);
            }

            if (MediaFrames.Count <= 1)
                IsFocusSynchronized = true;
        }

        /// <inheritdoc />
        public override void Add(IEnumerable<IMediaSummaryContainer> media)
            => Add(media, out _);

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            // Materialized once because CanAdd and the later Select both enumerate it.
            var mediaList = media as IList<IMediaSummaryContainer> ?? media.ToList();
            if (!CanAdd(mediaList))
                return Enumerable.Empty<MemCostToken>();

            var mediaBaseList = mediaList.Select(x => x.MediaBase).ToList();
            // Returns no tokens when the frame type cannot be determined, just as when CanAdd
            // fails, so callers cannot tell the two cases apart.
            if (!TryDetermineMFType(mediaBaseList, out var frameType))
                return Enumerable.Empty<MemCostToken>();

            // Returns a deferred query: GetMemTokensOfFrameModel runs for each MediaBase only when
            // the caller enumerates the result, and the tokens are flattened into one sequence.
            return mediaBaseList.SelectMany(GetMemTokensOfFrameModel);
        }

        #endregion add

        #region CanAdd
        /// <summary>
        ///     Gets a value indicating whether an OWS media can be opened.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <returns>
        ///     If the value is <see langword="true" /> the OWS media can be opened, otherwise not.
        /// </returns>
        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaSummaryContainerList = media as IList<IMediaSummaryContainer> ?? media.ToList();

            #region Check if media list is empty.
            // An empty batch is rejected before any type detection, so CanAdd never reads First()
            // from an empty list.
            if (mediaSummaryContainerList.Count == 0)
                return false;
            #endregion Check if media list is empty.

            #region Check if media frame type can be determined
            // The type is taken from the first item only. The uniform-type check further down
            // rejects lists whose other items differ.
            if (!MediaFrameTypeConfiguration.TryDetermineMFType(mediaSummaryContainerList.First(),
                out var mediaFrameType))
                return false;
            #endregion Check if media frame type can be determined

            #region Check VisualizationCategory
            // The category of the incoming type is compared with the category derived from the
            // frames already in the workspace. IsNewCategoryInvalid decides whether the two may
            // coexist.
            var visualizationCategory = CategorizeType(mediaFrameType);
            var currentVisualizationCategory = CategorizeFrames(MediaFrames);
            if (IsNewCategoryInvalid(visualizationCategory, currentVisualizationCategory)) return false;
            #endregion Check VisualizationCategory

            #region Check if all frames have the same media frame type
            if (!AllAreOfMediaFrameType(mediaSummaryContainerList, mediaFrameType))
                return false;
            #endregion Check if all frames have the same media frame type

            #region Check workspace configuration, can the desired amount of frames be added?
            // The batch size and the incoming category are checked against the workspace
            // configuration, which decides whether this many frames may be added.
            if (!CanAddFrameAmount(mediaSummaryContainerList.Count, visualizationCategory))
                return false;
            #endregion Check workspace configuration, can the desired amount of frames be added?

            #region Check concrete media frame type can create frame for this media
            // Last check: the concrete frame type must be able to create a frame for every media
            // in the batch, not just for the first.
            if (!CanCreateFrames(mediaSummaryContainerList, mediaFrameType))
                return false;
            #endregion Check concrete media frame type can create frame for this media

            return true;
        }
        #endregion CanAdd
    }
}
