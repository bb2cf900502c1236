/*
 * Wraps a volume so that its panorama curve and patient pose can be edited on working copies. The
 * setters change only the copies and raise PropertyChanged for the property they set. Update
 * writes both values into InternalVolume and then calls its Update, which is the only place where
 * edits are applied.
 */
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Media;

namespace Evvovik.Business.VolumeAdjustment
{
    public class VolumeAdjustmentVolumeModel : EvvovikVolumeModel
    {
        private PanoramaRegion _effectivePanoramaCurve;
        private Pose3D? _effectivePatientPose;

        public VolumeAdjustmentVolumeModel(IVolumeModel volume): base(volume)
        {
            // The curve is cloned, so changes to the working copy do not reach the source curve
            // until Update is called.
            _effectivePanoramaCurve = volume.PanoramaCurve.Clone();
            _effectivePatientPose = (Pose3D)volume.PatientPoseRelativeToDevice;
        }

        public override PanoramaRegion PanoramaCurve
        {
            get => _effectivePanoramaCurve;
            set
            {
                _effectivePanoramaCurve = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(PanoramaCurve)));
            }
        }

        public override Pose3D? PatientPoseRelativeToDevice
        {
            get => _effectivePatientPose;
            set
            {
                _effectivePatientPose = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(PatientPoseRelativeToDevice)));
            }
        }

        public override void Update()
        {
            // Both values are assigned first and InternalVolume.Update runs after them, so it sees
            // the adjusted curve and pose.
            InternalVolume.PanoramaCurve = _effectivePanoramaCurve;
            InternalVolume.PatientPoseRelativeToDevice = _effectivePatientPose;
            InternalVolume.Update();
        }
    }
}
