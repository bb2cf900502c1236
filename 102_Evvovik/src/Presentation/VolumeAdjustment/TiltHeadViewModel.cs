/*
 * Exposes a head tilt model as three editable angles and builds the media frame view models that
 * show the tilted volume. The model's TiltCorrection pose drives the angles. When it changes, its
 * roll, pitch and yaw are copied into the sagittal, coronal and axial angles, with yaw negated.
 * Setting any angle writes a new Pose3D back to the model. Grid visibility and adjustment state
 * are forwarded from the model by a listener, which Dispose detaches.
 */
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Presentation.VolumeAdjustment
{
    public class TiltHeadViewModel : NotifyPropertyChangedBase
    {
        #region fields

        private readonly TiltHeadModel _model;
        /// <summary>
        /// Holds every subscription made on the model, so that Dispose can detach them all in one
        /// call.
        /// </summary>
        private readonly INotifyPropertyChangedTalkThroughListener _notifyPropertyChangedTalkThroughListener;
        /// <summary>
        /// Each angle field holds the last value read from or written to the model's
        /// TiltCorrection; the fields start at zero until a non-null pose arrives.
        /// </summary>
        private double _axialAngle;
        private double _coronalAngle;
        private double _sagittalAngle;

        #endregion

        #region ctor

        public TiltHeadViewModel(TiltHeadModel model, IMediaFrameViewModelFactory mediaFrameViewModelFactory)
        {
            // Debug registration is skipped when the view model is created by a designer.
            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug(string.Empty, true);
            }

            _model = model;

            _notifyPropertyChangedTalkThroughListener = new NotifyPropertyChangedTalkThroughListener();

            // Pass-through re-raises the model's change notification for this property on this
            // object, so bindings to the wrapper properties below stay current.
            _notifyPropertyChangedTalkThroughListener.AttachPassThrough(_model, i => i.IsGridVisible, this);
            _notifyPropertyChangedTalkThroughListener.AttachPassThrough(_model, i => i.IsAdjustmentInProgress, this);
            // Unlike the pass-throughs, a TiltCorrection change is not forwarded directly; it is
            // converted into the three angle properties.
            _notifyPropertyChangedTalkThroughListener.Attach(_model, i => i.TiltCorrection, OnTiltCorrectionChanged);

            // Initial sync, since the listener reports only later changes and the angles would
            // otherwise stay at zero.
            OnTiltCorrectionChanged();

            InitializeViewModels(mediaFrameViewModelFactory);
        }

        #endregion
        
        #region ITiltHeadPM

        public bool IsAdjustmentInProgress
        {
            get { return _model.IsAdjustmentInProgress; }
            set { _model.IsAdjustmentInProgress = value; }
        }

        public bool IsGridVisible
        {
            get { return _model.IsGridVisible; }
            set { _model.IsGridVisible = value; }
        }

        /// <summary>
        /// Has no setter, so its change notification is raised from OnTiltCorrectionChanged.
        /// </summary>
        public bool IsModified
        {
            get { return _model.IsModified; }
        }

        public bool HighPerformanceMode
        {
            get { return _model.HighPerformanceMode; }
        }

        public double CoronalAngle
        {
            get { return _coronalAngle; }
            set
            {
                // UpdateTiltProperty is handed in as the update step, which is how an edit from
                // the view reaches the model's pose.
                CompareSetRaiseProperty(ref _coronalAngle, value, () => { }, UpdateTiltProperty, () => CoronalAngle);
            }
        }

        public double SagittalAngle
        {
            get { return _sagittalAngle; }
            set
            {
                CompareSetRaiseProperty(ref _sagittalAngle, value, () => { }, UpdateTiltProperty, () => SagittalAngle);
            }
        }

        public double AxialAngle
        {
            get { return _axialAngle; }
            set
            {
                CompareSetRaiseProperty(ref _axialAngle, value, () => { }, UpdateTiltProperty, () => AxialAngle);
            }
        }

        public IMediaFrameViewModel AxialViewModel { get; private set; }
        public IMediaFrameViewModel SagittalViewModel { get; private set; }
        public IMediaFrameViewModel PerspectiveViewModel { get; private set; }
        public IMediaFrameVolThickSliceViewModel CephLateralViewModel { get; private set; }
        public IMediaFrameVolThickSliceViewModel CephApViewModel { get; private set; }
        public IMediaFrameViewModel CoronalViewModel { get; private set; }

        /// <summary>
        /// Creates a thick slice view model from the factory and sets the slice projection as its model.
        /// </summary>
        private static IMediaFrameVolThickSliceViewModel CreateMediaFrameVolThickSliceViewModel(IMediaFrameViewModelFactory mediaFrameViewModelFactory, IMediaFrameVolSliceProjection model)
        {
            var result = mediaFrameViewModelFactory.CreateViewModel<IMediaFrameVolThickSliceViewModel>();
            ((IMediaFrameViewModel)result).Model = model;
            return result;
        }

        public void Dispose()
        {
            _notifyPropertyChangedTalkThroughListener.DetachAll();
        }

        void OnTiltCorrectionChanged()
        {
            // A null pose leaves the angles at their previous values and raises no IsModified
            // notification.
            if (_model.TiltCorrection != null)
            {
                var roll = _model.TiltCorrection.Roll;
                var pitch = _model.TiltCorrection.Pitch;
                var yaw = _model.TiltCorrection.Yaw;

                CoronalAngle = pitch;
                SagittalAngle = roll;
                // Yaw is negated for display and negated again in UpdateTiltProperty, so a yaw of
                // 5 shows as an axial angle of -5 and is written back as 5.
                AxialAngle = -yaw;

                RaisePropertyChanged(() => IsModified);
            }
        }

        #endregion
        
        #region methods

        /// <summary>
        /// The thick slice view models for the two ceph views are built through the helper so that
        /// a slice projection model is attached; the others come straight from the factory.
        /// </summary>
        private void InitializeViewModels(IMediaFrameViewModelFactory mediaFrameViewModelFactory)
        {
            CephApViewModel = CreateMediaFrameVolThickSliceViewModel(mediaFrameViewModelFactory, _model.CephApModel);
            CephLateralViewModel = CreateMediaFrameVolThickSliceViewModel(mediaFrameViewModelFactory, _model.CephLateralModel);
            PerspectiveViewModel = mediaFrameViewModelFactory.CreateViewModel(_model.PerspectiveModel);
            CoronalViewModel = mediaFrameViewModelFactory.CreateViewModel(_model.CoronalModel);
            SagittalViewModel = mediaFrameViewModelFactory.CreateViewModel(_model.SagittalModel);
            AxialViewModel = mediaFrameViewModelFactory.CreateViewModel(_model.AxialModel);
            // Only the AP ceph view gets a title, taken from the text resource of its model's
            // media frame type.
            CephApViewModel.Title = CephApViewModel.Model.GetMFType().ToTextResource();
        }

        void UpdateTiltProperty()
        {
            // Builds the pose from all three fields, so changing one angle rewrites the whole
            // TiltCorrection.
            _model.TiltCorrection = new Pose3D(_sagittalAngle, _coronalAngle, -_axialAngle);
        }

        #endregion
    }
}
