using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.VolumeAdjustment
{
    /// <summary>
	/// Model for displaying the media frames needed for tilt head adjustment
	/// </summary>
	public class TiltHeadModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Clone of <see cref="_volume"/> - with modified orientation
        /// </summary>
        private readonly VolumeAdjustmentVolumeModel _cephVolume;

        /// <summary>
        /// Local copy of <see cref="TiltCorrection"/> starting value.
        /// </summary>
        private readonly Pose3D _startTiltCorrection;

        /// <summary>
        /// Volume to use in adjustment
        /// </summary>
        private readonly VolumeAdjustmentVolumeModel _volume;

        /// <summary>
        /// Adjustment in progress indicator
        /// </summary>
        private bool _isAdjustmentInProgress;

        /// <summary>
        /// Grid visual visible indicator
        /// </summary>
        private bool _isGridVisible;

        /// <summary>
        /// Current tilt correction of the patient pose
        /// </summary>
        private Pose3D _tiltCorrection;
        #region Images

        /// <summary>
        /// Ceph frontal adjustment frame
        /// </summary>
        [NotNull]
        public IMediaFrameVolSliceProjection CephApModel { get; }

        /// <summary>
        /// Ceph lateral adjustment frame
        /// </summary>
        [NotNull]
        public IMediaFrameVolSliceProjection CephLateralModel { get; }

        /// <summary>
        /// Perspective 3D adjustment frame
        /// </summary>
        [NotNull]
        public IMediaFrameVol3DModel PerspectiveModel { get; }

        /// <summary>
        /// Coronal slice adjustment frame
        /// </summary>
        [NotNull]
        public IMediaFrameVolSliceProjection CoronalModel { get; }

        /// <summary>
        /// Sagittal slice adjustment frame
        /// </summary>
        [NotNull]
        public IMediaFrameVolSliceProjection SagittalModel { get; }

        /// <summary>
        /// Axial slice adjustment frame
        /// </summary>
        [NotNull]
        public IMediaFrameVolSliceProjection AxialModel { get; }
        /// <summary>
        /// Remove unneeded functionality.
        /// </summary> 
        public bool HighPerformanceMode { get; }
        #endregion

        /// <summary>
        /// Creates a model to ease the direct communication between business logic and adjustment media.
        /// </summary>
        /// <param name="mediaFrameFactory">Factory required for creation of projection frames</param>
        /// <param name="volume">Volume to use in projection frames</param>
        /// <param name="highPerformanceMode">Indicator to display all image media realtime</param>
        public TiltHeadModel(ISidexisMediaFrameFactory mediaFrameFactory, VolumeAdjustmentVolumeModel volume, bool highPerformanceMode)
        {
            _tiltCorrection = (Pose3D)volume.PatientPoseRelativeToDevice;
            // Snapshot used by IsModified to compare the current tilt against the starting value.
            _startTiltCorrection = _tiltCorrection;
            _volume = volume;
            // A separate copy lets the ceph orientation lag behind the live tilt until an
            // adjustment ends.
            _cephVolume = new VolumeAdjustmentVolumeModel(volume);
            if (!DesignTime.IsInDesignMode)
                this.RegisterForDebug(string.Empty, true);

            // Set through the field, so no change notification is raised while the object is being
            // built.
            _isGridVisible = true;

            // planar projections based on _cephVolume with altered orientation
            CephApModel = mediaFrameFactory.CreatePlanarFrame(_cephVolume, MFTypes.PlanarCephFrontal);
            // Both ceph frames share the clone, so they always show the same pose.
            CephLateralModel = mediaFrameFactory.CreatePlanarFrame(_cephVolume, MFTypes.PlanarCephLateral);
            PerspectiveModel = mediaFrameFactory.CreatePerspective3DFrame(volume);

            // planar projections based on original volume
            CoronalModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceCoronal);
            SagittalModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceSagittal);
            AxialModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);

            // Read by the IsAdjustmentInProgress setter. Nothing in the constructor touches that
            // setter, so assigning it last has no effect on construction.
            HighPerformanceMode = highPerformanceMode;
        }

        /// <summary>
        /// Starting orientation.This can be used to reset view.
        /// </summary>
        public Pose3D InitialTiltCorrection { get; } = Pose3D.Neutral;


        /// <summary>
        /// Tilt correction applied to the volume
        /// </summary>
        public Pose3D TiltCorrection
        {
            get => _tiltCorrection;
            set
            {
                // ApplyForFrames is passed as the change callback, so the volumes are updated when
                // the value differs.
                CompareSetRaiseProperty(ref _tiltCorrection, value, ApplyForFrames, () => TiltCorrection);
            }
        }

        /// <summary>
        /// Indicates whether the tilt correction differs from its starting value
        /// </summary>
        public bool IsModified => !Equals(_startTiltCorrection, TiltCorrection);

        /// <summary>
        /// Adjustment in progress indicator
        /// </summary>
        public bool IsAdjustmentInProgress
        {
            get => _isAdjustmentInProgress;
            set
            {
                // In high performance mode the flag stays false, so every tilt change also updates
                // the ceph volume immediately.
                if (HighPerformanceMode)
                    return;

                // UpdateCephValues is passed as the change callback. Setting the flag to true
                // therefore skips the ceph update, and setting it back to false pushes the final
                // tilt to the ceph volume once the adjustment ends.
                CompareSetRaiseProperty(ref _isAdjustmentInProgress, value, UpdateCephValues, () => IsAdjustmentInProgress);
            }
        }

        /// <summary>
        /// Grid visual visible indicator
        /// </summary>
        public bool IsGridVisible
        {
            get => _isGridVisible;
            set
            {
                CompareSetRaiseProperty(ref _isGridVisible, value, () => IsGridVisible);
            }
        }

        /// <summary>
        /// Reset back to original state
        /// </summary>
        public void Reset()
        {
            // Resets to Pose3D.Neutral, not to the pose captured at construction. If the volume
            // started with a non-neutral pose, IsModified is true after a reset.
            TiltCorrection = InitialTiltCorrection;
        }

        /// <summary>
        /// update ceph model values
        /// </summary>
        private void UpdateCephValues()
        {
            // Also guards the direct call from the flag setter, which runs it when the flag turns
            // true.
            if (IsAdjustmentInProgress)
                return;

            // The ceph frames render from this clone, so writing the pose here is what refreshes
            // them. While an adjustment is running, only the original volume follows the tilt and
            // the ceph projections keep their last pose.
            _cephVolume.PatientPoseRelativeToDevice = TiltCorrection;
        }

        /// <summary>
        /// Apply for all frames used in the ViewModel
        /// </summary>
        private void ApplyForFrames()
        {
            // The original volume feeds the 3D and slice frames. It is updated on every tilt
            // change, even mid-adjustment, so those views follow the drag live.
            _volume.PatientPoseRelativeToDevice = TiltCorrection;

            if (IsAdjustmentInProgress)
                return;

            UpdateCephValues();
        }
    }
}
