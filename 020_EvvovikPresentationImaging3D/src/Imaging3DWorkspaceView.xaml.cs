using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Presentation.Imaging3D
{
    /// <summary>
    /// Interaction logic for Imaging3DWorkspaceView.xaml
    /// </summary>
    public partial class Imaging3DWorkspaceView : ContentControl, IImaging3DWorkspaceView, IRegistrationAware, IViewSupportsDiagnosis 
    {
        #region Constructors
        /// <summary>
        /// Constructor initializes the component and attaches the PreviewMouseDown (to set focus).
        /// </summary>
        public Imaging3DWorkspaceView() 
        {
            InitializeComponent();

            // Very special feature: 
            // if user clicks anywhere within Imaging3D workspace, set logical focus in this Imaging3D workspace [SEITEN:ref/REQ-XA25/S6PM-981]
            PreviewMouseDown += OnPreviewMouseDown;

            // The listener must exist before the ViewModel setter runs, since the setter detaches
            // and attaches through it.
            _viewModelChangedListener = new NotifyPropertyChangedListener();
        }
        #endregion

        #region Private member
        private readonly NotifyPropertyChangedListener _viewModelChangedListener;

        private IImaging3DWorkspaceViewModel _viewModel;
        #endregion

        public IImaging3DWorkspaceViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // The field is assigned before the listener is attached, because the null check
                // below reads the ViewModel property, which returns this field.
                _viewModel = value;

                // "_viewModel" is not required here, but may help some developers...
                DataContext = value; 

                // Explicitly set "model" of Imaging3DWorkspace to render overlays [SEITEN:ref/REQ-P250/S6PM-980]
                _viewModelChangedListener.DetachAll();
                // Detaching first keeps a replaced view model from still calling OnModelChanged; a
                // null value leaves nothing attached.
                if (ViewModel != null)
                    _viewModelChangedListener.Attach(ViewModel, vm => vm.Model, OnModelChanged);
            }
        }

        #region Public methods
        /// <summary>
        /// Forces registration aware view to be focused (default focus).
        /// </summary>
        public void OnRegistered() => Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => Focus()), DispatcherPriority.Loaded);

        /// <summary>
        /// NOT REQUIRED
        /// </summary>
        public void OnUnregistered(bool saveConfiguration) { } 

        /// <summary>
        /// Sets logical focus in this Imaging3D workspace.
        /// This is required to handle shortcuts in the context of logical focus instead of popup windows like ProgressControl etc.
        /// </summary>
        public void SetKeyboardFocus() => Focus();
        #endregion

        #region Private methods
        /// <summary>
        /// Sets a <see cref="AssociatedView"/> Mixin on the model. The View is required for rendering 3d elements (like overlays).
        /// </summary>
        private void OnModelChanged()
        {
            // Model can still be null after the view model is set, so the mixin is only set once a
            // model exists.
            if (ViewModel == null || ViewModel.Model == null)
                return;

            // Set runs on every model change, so each new model gets this view as its associated
            // view.
            ViewModel.Model.Mixin().Set(new AssociatedView(this));
        }

        /// <summary>
        /// Preview fires on the way down, before child controls handle the click, so focus moves
        /// even when a child marks the event handled.
        /// </summary>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs args) => Focus();
        #endregion
    }
}
