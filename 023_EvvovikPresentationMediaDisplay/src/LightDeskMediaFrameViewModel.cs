/*
 * Wraps an inner media frame view model so it can be shown on the light desk, with a position, a
 * stacking order, tooltips, close and maximize flags, a visibility state and an icon for the
 * document type, all ready for binding. Position and icon are read through the inner view model's
 * model on every get. The flags and tooltips are stored here. Visibility is computed from the two
 * maximize flags, so each setter that can change it also raises a notification for Visibility.
 * Replacing the inner view model re-raises the maximize flags and Visibility.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using System.Windows;
using System.Windows.Media;
using Evvovik.Presentation.MediaDisplay.Contracts;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// This class represents an media frame representing media within the <see cref="ILightDeskViewModel"/>.
    /// </summary>
    public class LightDeskMediaFrameViewModel : ViewModelBase, ILightDeskMediaFrameViewModel
    {
        #region local fields

        private IMediaFrameViewModel _innerViewModel;
        private bool _isClosable;
        private bool _isMaximized;
        private bool _isParentInMaximizedMode;
        private int _zIndex;
        private string _toolTip;
        private string _disabledToolTip;

        #endregion

        #region ctor

        public LightDeskMediaFrameViewModel(IImageRepository imageRepository)
        {
            // Kept for the Icon getter, which uses it only when a media descriptor is reachable.
            ImageRepository = imageRepository;
            // The tooltip starts from the close-command resource text, while DisabledToolTip
            // starts null.
            _toolTip = Evvovik.MediaDisplay.Resources.Properties.Resources.FrameCloseCommandTooltip;
        }

        #endregion

        #region protected properties

        protected IImageRepository ImageRepository { get; }

        #endregion

        #region interface implementations

        #region ILightDeskMediaFrameViewModel's properties

        /// <summary>
        /// With no inner view model or no model, X and Y report positive infinity instead of a
        /// coordinate.
        /// </summary>
        public double X => InnerViewModel?.Model?.X ?? double.PositiveInfinity;

        public double Y => InnerViewModel?.Model?.Y ?? double.PositiveInfinity;

        public int ZIndex
        {
            get => _zIndex;
            set => CompareSetRaiseProperty(ref _zIndex, value, () => ZIndex);
        }

        public string ToolTip
        {
            get => _toolTip;
            set => CompareSetRaiseProperty(ref _toolTip, value, () => ToolTip);
        }

        public string DisabledToolTip
        {
            get => _disabledToolTip;
            set => CompareSetRaiseProperty(ref _disabledToolTip, value, () => DisabledToolTip);
        }

        public IMediaFrameViewModel InnerViewModel
        {
            get => _innerViewModel;
            // When the inner view model is replaced, the onChanged callback raises notifications
            // for both maximize flags and Visibility, so bindings re-read them even though their
            // backing fields are unchanged.
            set => CompareSetRaiseProperty(
                ref _innerViewModel,
                value,
                onChanged: () =>
                {
                    RaisePropertyChanged<bool>(() => IsMaximized);
                    RaisePropertyChanged<bool>(() => IsParentInMaximizedMode);
                    RaisePropertyChanged(() => Visibility);
                },
                propertyName: () => InnerViewModel);
        }

        /// <summary>
        /// This property defines whether or not the item should be cloasable via closebutton
        /// </summary>
        public bool IsCloseable
        {
            get => _isClosable;
            set => CompareSetRaiseProperty(ref _isClosable, value, () => IsCloseable);
        }

        /// <summary>
        /// This property defines whether or not the item is maximized, i.e. displayed in a viewport occupying the whole light desk space
        /// </summary>
        public bool IsMaximized
        {
            get => _isMaximized;
            // Changing this flag can switch Visibility, which is why Visibility is raised as well.
            set => CompareSetRaiseProperty(
                ref _isMaximized,
                value,
                onChanged: () => { RaisePropertyChanged(() => Visibility); },
                propertyName: () => IsMaximized);
        }

        /// <summary>
        /// This property represents the state of the parent of this element maximized viewport
        /// i.e. when true one item of its major collection is maximized
        /// </summary>
        public bool IsParentInMaximizedMode
        {
            get => _isParentInMaximizedMode;
            // The parent's maximize state is also an input to Visibility, so it gets the same
            // extra notification.
            set => CompareSetRaiseProperty(
                ref _isParentInMaximizedMode,
                value,
                onChanged: () => { RaisePropertyChanged(() => Visibility); },
                propertyName: () => IsParentInMaximizedMode);
        }

        /// <summary>
        /// This property represents the current visibility state of this element
        /// </summary>
        public Visibility Visibility
        {
            // The element is collapsed only when the parent is in maximized mode and this element
            // is not maximized. For example, with the parent maximized and this element maximized
            // it is visible, and with the parent not maximized it is visible whatever IsMaximized
            // holds.
            get
            {
                if (IsParentInMaximizedMode)
                {
                    if (IsParentInMaximizedMode && IsMaximized == false)
                    {
                        return Visibility.Collapsed;
                    }
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// An icon describing the underlying document type.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                // A null at any step of the chain from the inner view model to the descriptor
                // gives no icon instead of an exception.
                if (InnerViewModel?.Model?.MediaRoot?.MediaDescriptor == null)
                {
                    return null;
                }
                return ImageRepository.TryGetDescriptorIcon(
                    InnerViewModel.Model.MediaRoot.MediaDescriptor);
            }
        }
        #endregion
        #endregion methods

        #region private methods

        /// <summary>
        /// Raises both maximize flags and Visibility together, so bound views refresh every value
        /// that depends on the maximize state.
        /// </summary>
        private void onMediaFrameViewModelIsMaximizedChanged()
        {
            RaisePropertyChanged(() => IsMaximized);
            RaisePropertyChanged(() => IsParentInMaximizedMode);
            RaisePropertyChanged(() => Visibility);
        }

        /// <summary>
        /// Only Visibility is re-announced, because no stored flag changes here.
        /// </summary>
        private void onMediaFrameViewModelVisibilityChanged()
        {
            RaisePropertyChanged(() => Visibility);
        }

        private void onMediaFrameViewModelCloseCommandVisibilityChanged()
        {
            RaisePropertyChanged(() => Visibility);
        }

        #endregion

    }
}
