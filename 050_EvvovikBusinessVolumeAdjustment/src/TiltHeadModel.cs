/*
 * Holds one tilt correction pose and pushes it, as the custom view transformation, into six frames
 * built for the same volume: axial, sagittal, coronal, 3D perspective, and frontal and lateral
 * ceph. Setting TiltCorrection updates the slice and 3D frames through ApplyForFrames. The two
 * ceph frames are held back while an adjustment is flagged as in progress, and they catch up when
 * the flag changes. IsModified compares the current pose against the pose captured at
 * construction.
 */
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

// ReSharper disable once CheckNamespace
namespace Evvovik.Business.VolumeAdjustment
{
    internal class TiltHeadModel : NotifyPropertyChangedBase, ITiltHeadModel
    {
        private Pose3D _tiltCorrection;
        private readonly Pose3D _startTiltCorrection;
        private bool _isAdjustmentInProgress;
        private bool _isGridVisible = true;

        public TiltHeadModel(ISidexisMediaFrameFactory mediaFrameFactory, IVolumeModel volume, bool highPerformanceModeMode)
        {
            CephApModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarCephFrontal);
            CephLateralModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarCephLateral);
            PerspectiveModel = mediaFrameFactory.CreatePerspective3DFrame(volume);
            AxialModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);
            SagittalModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceSagittal);
            CoronalModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceCoronal);

            InitialTiltCorrection = Pose3D.Neutral;
            // The starting pose is the axial frame's default view transformation.
            // _startTiltCorrection snapshots it, so IsModified stays false until TiltCorrection
            // moves away from it.
            _tiltCorrection = AxialModel.DefaultVolumeViewTransformation;
            _startTiltCorrection = _tiltCorrection;

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug();
            }

            HighPerformanceMode = highPerformanceModeMode;
        }

        public void UpdateCephValues()
        {
            // Skips the ceph frames during an adjustment, so they keep the last pose set outside
            // it.
            if (IsAdjustmentInProgress) return;

            CephApModel.CustomVolumeViewTransformation = TiltCorrection;
            CephLateralModel.CustomVolumeViewTransformation = TiltCorrection;
        }

        public IMediaFrameVolSliceProjection CephApModel { get; }

        public IMediaFrameVolSliceProjection CephLateralModel { get; }

        public IMediaFrameVol3DModel PerspectiveModel { get; }
        
        public IMediaFrameVolSliceProjection CoronalModel { get; } 
        
        public IMediaFrameVolSliceProjection SagittalModel { get; } 
        
        public IMediaFrameVolSliceProjection AxialModel { get; } 

        public bool HighPerformanceMode { get; }

        public Pose3D TiltCorrection
        {
            get => _tiltCorrection;
            set => CompareSetRaiseProperty(ref _tiltCorrection, value, () => ApplyForFrames(), () => TiltCorrection);
        }

        public bool IsModified => !Equals(_startTiltCorrection, TiltCorrection);

        public bool IsAdjustmentInProgress
        {
            get => _isAdjustmentInProgress;
            set {
                // In high performance mode the value is never stored, so _isAdjustmentInProgress
                // stays false and every tilt change reaches the ceph frames at once. Here the
                // setter only reapplies the current pose.
                if (HighPerformanceMode)
                {
                    UpdateCephValues();
                    return;
                }
                // UpdateCephValues is passed as the change callback, so turning the flag off
                // applies the pose that was held back during the adjustment.
                CompareSetRaiseProperty(ref _isAdjustmentInProgress, value, () => UpdateCephValues(), () => IsAdjustmentInProgress);
            }
        }
        
        /// <summary>
        /// Always Pose3D.Neutral, unrelated to the axial default pose used as the starting tilt.
        /// </summary>
        public Pose3D InitialTiltCorrection { get; }

        public bool IsGridVisible
        {
            get => _isGridVisible;
            set => CompareSetRaiseProperty(ref _isGridVisible, value, () => IsGridVisible);
        }
        
        private void ApplyForFrames()
        {
            AxialModel.CustomVolumeViewTransformation = TiltCorrection;
            SagittalModel.CustomVolumeViewTransformation = TiltCorrection;
            CoronalModel.CustomVolumeViewTransformation = TiltCorrection;
            PerspectiveModel.CustomVolumeViewTransformation = TiltCorrection;
            // The ceph frames come last, so their update goes through the in-progress guard.
            UpdateCephValues();
        }
    }
}
