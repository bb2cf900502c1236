using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    /// <summary>
    /// Lets the user move one image of a viewset to another slot of the same viewset: the image
    /// trades places with the image of the chosen slot (or moves there when the slot is empty).
    /// The change is stored with the viewset and announced as a viewset change; choosing a slot or
    /// cancelling ends the swapping through the clean-up callback, which gets <see cref="Disposable"/>.
    /// </summary>
    public sealed class SwappingViewModel : ViewModelBase
    {
        private readonly Action<IDisposable> _cleanUp;
        private readonly Action<ViewsetChangedPayload> _signalViewsetChanged;
        private readonly IUserInputController _userInputController;
        private readonly ILogger _logger;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly ViewsetDto _viewset;
        private readonly ViewBoxDto _sourceBox;
        private bool _isFinished;

        /// <summary>
        /// Reads the viewset of the scan; the image to move is the one with the given guid. Throws
        /// when the scan has no viewset or the image is not in it.
        /// </summary>
        public SwappingViewModel(
            Action<IDisposable> cleanUp,
            Action<ViewsetChangedPayload> signalViewsetChanged,
            IUserInputController userInputController,
            ILoggerService loggerService,
            IViewsetRepository viewsetRepository,
            IViewboxRenderStrategy viewboxRenderStrategy,
            IViewsetMutationService viewsetMutationService,
            IScanModel scanModel,
            Guid swappingGuid,
            IUIDispatcherContext dispatcherContext)
        {
            _cleanUp = cleanUp ?? throw new ArgumentNullException(nameof(cleanUp));
            _signalViewsetChanged = signalViewsetChanged ?? throw new ArgumentNullException(nameof(signalViewsetChanged));
            _userInputController = userInputController;
            _logger = loggerService?.GetLogger(typeof(SwappingViewModel));
            _viewsetRepository = viewsetRepository ?? throw new ArgumentNullException(nameof(viewsetRepository));
            ScanModel = scanModel ?? throw new ArgumentNullException(nameof(scanModel));

            _viewset = _viewsetRepository.LoadMetadata(scanModel);
            if (_viewset?.ViewBoxes == null)
            {
                throw new OwsInvalidArgumentException($"The scan {scanModel.Guid} has no viewset.", nameof(scanModel));
            }

            _sourceBox = swappingGuid == Guid.Empty ? null : _viewset.ViewBoxes.FirstOrDefault(box => box.AssociatedImageGuid == swappingGuid);
            if (_sourceBox == null)
            {
                throw new OwsInvalidArgumentException($"The image {swappingGuid} is not in the viewset of the scan {scanModel.Guid}.", nameof(swappingGuid));
            }

            Targets = _viewset.ViewBoxes
                .OrderBy(box => box.OrderPosition)
                .Select(box => new SwapTarget(box.OrderPosition, box.AssociatedImageGuid, ReferenceEquals(box, _sourceBox), viewboxRenderStrategy))
                .ToList();

            Cancel = new OwsUICommand(PerformCancel, () => !_isFinished);
            SwapWith = new OwsUICommand<SwapTarget>(PerformSwap, CanSwapWith);
        }

        /// <summary>The viewset scan whose images are swapped.</summary>
        public IScanModel ScanModel { get; }

        /// <summary>The modal screen shown while swapping; it is handed to the clean-up when swapping ends.</summary>
        public IDisposable Disposable { get; set; }

        /// <summary>The slots of the viewset in order; the one holding the image to move is marked.</summary>
        public IReadOnlyList<SwapTarget> Targets { get; }

        /// <summary>Ends swapping without a change.</summary>
        public IOwsUICommand Cancel { get; }

        /// <summary>Swaps the image with the image of the given slot, stores the viewset and ends swapping.</summary>
        public IOwsUICommand<SwapTarget> SwapWith { get; }

        private bool CanSwapWith(SwapTarget target)
        {
            return !_isFinished && target != null && !target.IsSource && Targets.Contains(target);
        }

        private void PerformSwap(SwapTarget target)
        {
            if (!CanSwapWith(target))
            {
                return;
            }

            var targetBox = _viewset.ViewBoxes.First(box => box.OrderPosition == target.OrderPosition);
            var movedImage = _sourceBox.AssociatedImageGuid;

            using (_userInputController?.LockWithProgress())
            {
                targetBox.AssociatedImageGuid = movedImage;
                _sourceBox.AssociatedImageGuid = target.ImageGuid;
                _viewsetRepository.SaveMetadata(ScanModel, _viewset);
            }

            _logger?.Info($"Image {movedImage} of viewset {ScanModel.Guid} moved from position {_sourceBox.OrderPosition} to {targetBox.OrderPosition}.");

            _signalViewsetChanged(new ViewsetChangedPayload(ScanModel.Guid, targetBox.OrderPosition));
            Finish();
        }

        private void PerformCancel()
        {
            Finish();
        }

        private void Finish()
        {
            if (_isFinished)
            {
                return;
            }

            _isFinished = true;
            _cleanUp(Disposable);
        }

        /// <summary>
        /// One slot of the viewset that the image can be moved to.
        /// </summary>
        public sealed class SwapTarget
        {
            private readonly IViewboxRenderStrategy _renderStrategy;
            private ImageSource _preview;
            private bool _isPreviewRendered;

            internal SwapTarget(int orderPosition, Guid imageGuid, bool isSource, IViewboxRenderStrategy renderStrategy)
            {
                OrderPosition = orderPosition;
                ImageGuid = imageGuid;
                IsSource = isSource;
                _renderStrategy = renderStrategy;
            }

            public int OrderPosition { get; }

            /// <summary>The image in the slot; Guid.Empty for an empty slot.</summary>
            public Guid ImageGuid { get; }

            /// <summary>Whether the slot holds the image that is moved.</summary>
            public bool IsSource { get; }

            /// <summary>The image of the slot, rendered when first asked for; null for an empty slot.</summary>
            public ImageSource Preview
            {
                get
                {
                    if (!_isPreviewRendered)
                    {
                        _isPreviewRendered = true;
                        _preview = ImageGuid == Guid.Empty ? null : _renderStrategy?.TryToRender(ImageGuid);
                    }

                    return _preview;
                }
            }
        }
    }
}
