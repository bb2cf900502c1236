/*
 * Reads and writes the panorama-curve and pose settings of a loaded volume model behind a
 * VolumeMediaData handle. Each public entry point finds the model by the handle's Guid through the
 * media manager and fails if the model is missing or not loaded. SetData holds a model-level write
 * lock across all of its changes and calls Update once at the end. GetData builds the complete
 * snapshot through the static GetData. AttachChangeHandler passes the model, the callback and this
 * service to a VolumeInfoSyncObserver, which is returned as the disposable handle.
 */
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Planning.V5.MediaModelTypes;
using Evvovik.Api.Planning.V5.Runtime.Workspace;
using Pose3D = VelnoLin.Tools.Types.Pose3D;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    internal class VolumeInfoSyncService : IVolumeInfoSyncService
    {
        /// <summary>
        /// Finds media models by Guid; ToVolumeModel uses it on every public call.
        /// </summary>
        private readonly IMediaManager _mediaManager;
        private readonly IUIDispatcherContext _uiDispatcherContext;
        /// <summary>
        /// Supplies the write lock that SetData holds while it changes the model.
        /// </summary>
        private readonly ILocker _locker;

        public VolumeInfoSyncService(IMediaManager mediaManager, IUIDispatcherContext uiDispatcherContext, ILocker locker)
        {
            _mediaManager = mediaManager;
            _uiDispatcherContext = uiDispatcherContext;
            _locker = locker;
        }

        public IDisposable AttachChangeHandler(VolumeMediaData source, Action<VolumeInfoSyncDataComplete> dataChangedCallback)
        {
            Assertion.NotNull(source, () => source);
            Assertion.NotNull(dataChangedCallback, () => dataChangedCallback);

            // The observer gets the UI dispatcher context and this service along with the model,
            // and the caller keeps it as the returned IDisposable.
            return new VolumeInfoSyncObserver(_uiDispatcherContext, ToVolumeModel(source), dataChangedCallback, this);
        }

        public VolumeInfoSyncDataComplete GetData(VolumeMediaData source)
        {
            Assertion.NotNull(source, () => source);
            
            return GetData(ToVolumeModel(source));
        }

        public void SetData(VolumeInfoSyncData dataToSet, VolumeMediaData target)
        {
            // The lock is keyed on the volume's Guid and its patient Guid, at model level and for
            // writing. The finally block releases it even when a later step throws.
            var lockGuid = target.Info.Guid;
            var patientGuid = target.Info.PatientGuid;
            var lockContainer = _locker.Acquire(new LockRequest(lockGuid, LockLevel.Model, LockType.Write, patientGuid));
            try
            {
                // The model is looked up after the lock is taken, so a missing or unloaded volume
                // throws inside the try and the lock is still disposed.
                var volumeBaseModel = ToVolumeModel(target);

                if (dataToSet.HasPanData())
                {
                    // Each null field of dataToSet keeps the current curve value. For example, a
                    // call that sets only the thickness rebuilds the region with the old control
                    // points, rotation and translation. Up, Height and SplineRoiOffset are always
                    // copied unchanged.
                    volumeBaseModel.PanoramaCurve = new PanoramaRegion(
                        volumeBaseModel.PanoramaCurve.Up, 
                        dataToSet.PanoramaCurveThickness ?? volumeBaseModel.PanoramaCurve.Thickness,
                        volumeBaseModel.PanoramaCurve.Height,
                        new OwsSpline(
                            dataToSet.PanoramaCurveControlPoints ?? volumeBaseModel.PanoramaCurve.Spline.ControlPoints,
                            dataToSet.PanoramaCurveRotationZ ?? volumeBaseModel.PanoramaCurve.Spline.RotationZ,
                            dataToSet.PanoramaCurveTranslationXy ?? volumeBaseModel.PanoramaCurve.Spline.TranslationXY),
                        volumeBaseModel.PanoramaCurve.SplineRoiOffset);
                }

                if (dataToSet.HasPatientPoseData())
                {
                    // The stored pose is the inverse, so it is inverted back and its X, Y and Z are
                    // reused as the translation, and only roll, pitch and yaw come from the input.
                    var currentInverseDevicePose = (Pose3D)((Pose3D)target.OwsVolumeModel.PatientPoseRelativeToDevice).Inverse();

                    target.OwsVolumeModel.PatientPoseRelativeToDevice = (Pose3D)new Pose3D(
                        dataToSet.PatientPose.Roll,
                        dataToSet.PatientPose.Pitch,
                        dataToSet.PatientPose.Yaw,
                        currentInverseDevicePose.X, 
                        currentInverseDevicePose.Y,
                        currentInverseDevicePose.Z).Inverse();
                }

                // Update runs once after both kinds of change, and not at all when dataToSet
                // carries neither.
                if (dataToSet.HasPanData() || dataToSet.HasPatientPoseData())
                {
                    volumeBaseModel.Update();
                }
            }
            finally
            {
                lockContainer?.Dispose();
            }
        }
        
        internal static VolumeInfoSyncDataComplete GetData(IVolumeModel volumeModel)
        {
            Assertion.NotNull(volumeModel, () => volumeModel);

            // patientPose comes from the inverted VolumePoseRelativeToDevice and keeps its full
            // translation. devicePose is the inverted PatientPoseRelativeToDevice, and only its
            // rotation is returned. This matches SetData: after it stores roll r, pitch p and yaw
            // y, inverting the stored pose gives r, p and y again, and the kept X, Y and Z are
            // dropped here.
            var patientPose = volumeModel.VolumePoseRelativeToDevice.Value.Inverse();
            Pose3D devicePose = volumeModel.PatientPoseRelativeToDevice.Value.Inverse();
            return new VolumeInfoSyncDataComplete(
                volumeModel.PanoramaCurve.Spline.ControlPoints.Select(controlPoint => new System.Windows.Media.Media3D.Point3D(controlPoint.X, controlPoint.Y, controlPoint.Z)).ToList(),
                volumeModel.PanoramaCurve.Thickness,
                volumeModel.PanoramaCurve.Spline.RotationZ,
                volumeModel.PanoramaCurve.Spline.TranslationXY,
                new Api.Planning.V5.MediaModelTypes.Pose3D(devicePose.Roll, devicePose.Pitch, devicePose.Yaw, 0, 0, 0),
                new Api.Planning.V5.MediaModelTypes.Pose3D(patientPose.Roll, patientPose.Pitch, patientPose.Yaw, patientPose.X, patientPose.Y, patientPose.Z));
        }

        private IVolumeModel ToVolumeModel(VolumeMediaData source)
        {
            var volumeBaseModel = _mediaManager.GetMediaModel<IVolumeModel>(source.Info.Guid);
            // A null model and a model that is present but not loaded both raise the same generic
            // Exception, which names the Guid.
            if (volumeBaseModel == null || !volumeBaseModel.IsLoaded)
                throw new Exception(string.Format("Volume with GUID {0} not found or not loaded.", source.Info.Guid));
            return volumeBaseModel;
        }
    }
}
