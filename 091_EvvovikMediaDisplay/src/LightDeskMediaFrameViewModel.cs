/*
 * Wraps an inner media frame view model as an element of a light desk, adding layout state
 * (position, z-order, maximized flags), tooltips, a selection flag and a drop flag. Most settable
 * properties go through CompareSetRaiseProperty, so bindings are notified only when a value
 * actually changes. Visibility is derived from the two maximized flags, so every setter that
 * affects them re-raises Visibility. The icon is looked up through the injected image repository
 * from the inner model's media descriptor.
 */
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using Evvovik.MediaDisplay.Contracts;

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskMediaFrameViewModel : ViewModelBase, ILightDeskMediaFrameViewModel, ILightDeskElementViewModel
    {
        #region fields

        private IMediaFrameViewModel _innerViewModel;
        private bool _isClosable;
        private bool _isMaximized;
        private bool _isParentInMaximizedMode;
        private int _zIndex;
        private string _toolTip;
        private string _disabledToolTip;
        private bool _isReadyForDrop;
        private bool _isMultiSelected;

        #endregion fields

        #region properties

        private readonly IImageRepository _imageRepository;

        protected IImageRepository ImageRepository => _imageRepository;

        #endregion properties

        #region constructors

        public LightDeskMediaFrameViewModel(IImageRepository imageRepository)
        {
            // The tooltip starts as the close-command text from the resources, while
            // DisabledToolTip stays null until it is set.
            _toolTip = Resources.Properties.Resources.FrameCloseCommandTooltip;

            _imageRepository = imageRepository;
        }

        #endregion constructors

        #region Public properties

        /// <summary>
        /// When the inner view model or its model is missing, the position is positive infinity,
        /// which compares greater than any finite coordinate. The same applies to Y below.
        /// </summary>
        public double X =>
            InnerViewModel
                ?.Model
                ?.X ?? double.PositiveInfinity;

        public double Y =>
            InnerViewModel
                ?.Model
                ?.Y ?? double.PositiveInfinity;

        public int ZIndex
        {
            get { return _zIndex; }
            set { CompareSetRaiseProperty(ref _zIndex, value, () => ZIndex); }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { CompareSetRaiseProperty(ref _toolTip, value, () => ToolTip); }
        }

        public string DisabledToolTip
        {
            get { return _disabledToolTip; }
            set { CompareSetRaiseProperty(ref _disabledToolTip, value, () => DisabledToolTip); }
        }

        public IMediaFrameViewModel InnerViewModel
        {
            get { return _innerViewModel; }
            set
            {
                // InnerViewModelPropertyChanged is handed to CompareSetRaiseProperty so that
                // IsMaximized, IsParentInMaximizedMode and Visibility are re-announced along with
                // the new inner view model.
                CompareSetRaiseProperty(ref _innerViewModel, value, null, null,
                    () => InnerViewModel, 
                    InnerViewModelPropertyChanged, null);
            }
        }

        private void InnerViewModelPropertyChanged()
        {
            RaisePropertyChanged(() => IsMaximized);
            RaisePropertyChanged(() => IsParentInMaximizedMode);
            RaisePropertyChanged(() => Visibility);
        }

        public bool IsCloseable
        {
            get { return _isClosable; }
            set
            {
                CompareSetRaiseProperty(ref _isClosable, value, () => IsCloseable);
            }
        }

        /// <summary>
        /// This plain auto-property raises no change notification, unlike the other settable
        /// properties.
        /// </summary>
        public bool? IsFrameInViewsetMode { get; set; }

        public bool IsMaximized
        {
            get { return _isMaximized; }
            set
            {
                // Visibility depends on this flag, so it is re-raised through
                // IsMaximizedPropertyChanged.
                CompareSetRaiseProperty(ref _isMaximized, value, null, null, () => IsMaximized, 
                    IsMaximizedPropertyChanged, null);
            }
        }

        private void IsMaximizedPropertyChanged()
        {
            RaisePropertyChanged(() => Visibility);
        }

        public bool IsParentInMaximizedMode
        {
            get { return _isParentInMaximizedMode; }
            set
            {
                CompareSetRaiseProperty(ref _isParentInMaximizedMode, value, null, null, () => IsParentInMaximizedMode, 
                    IsParentInMaximizedModePropertyChanged, null);
            }
        }

        private void IsParentInMaximizedModePropertyChanged()
        {
            RaisePropertyChanged(() => Visibility);
        }

        /// <summary>
        /// Only a frame whose parent is in maximized mode can be hidden. With the parent maximized
        /// and this frame not maximized, the result is Collapsed, and in every other combination it
        /// is Visible.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                if (IsParentInMaximizedMode)
                    return IsMaximized ? Visibility.Visible : Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        public bool IsMultiSelected
        {
            get { return _isMultiSelected; }
            set { CompareSetRaiseProperty(ref _isMultiSelected, value, () => IsMultiSelected); }
        }

        #endregion

        #region public implementations (ILightDeskMediaFrameViewModel)

        public ImageSource Icon
        { 
            get
            {
                // Each link in the chain may be null, and any null yields no icon without a call
                // to the repository.
                var descriptor = InnerViewModel?.Model?.MediaRoot?.MediaDescriptor;
                if (descriptor == null)
                    return null;

                // A null result from the repository passes through the cast as null, but a
                // non-null object of any other type would throw.
                return (ImageSource)ImageRepository.TryGetDescriptorIcon(descriptor);
            }
        }

        public void ToggleMultiSelection()
        {
            // The toggle goes through the setter, so bindings are notified of the new selection
            // state.
            IsMultiSelected = !IsMultiSelected;
        }

        public bool IsReadyForDrop
        {
            get { return _isReadyForDrop; }
            set { CompareSetRaiseProperty(ref _isReadyForDrop, value, () => IsReadyForDrop); }
        }

        #endregion

    }
}
