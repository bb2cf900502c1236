/*
 * Reads and writes panorama curve and pose data on volume models that the media manager has
 * already loaded, found by the media's Guid. GetData copies the current curve and the two poses
 * into a VolumeInfoSyncDataComplete. SetData takes a write lock on the target and merges the
 * supplied values over the current ones. It then calls Update and releases the lock in a finally
 * block. AttachChangeHandler passes the model, the callback, the UI dispatcher context and this
 * service to a VolumeInfoSyncObserver, which the caller disposes to detach.
 */
namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MediaModelTypes;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.Model.Contracts.Locking;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.ReadWriteLockService.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using Runtime.Workspace;

    #region Class: VolumeInfoSyncService

    internal class VolumeInfoSyncService : IVolumeInfoSyncService
    {
        #region Constructors

        public VolumeInfoSyncService(IMediaManager mediaManager, IUIDispatcherContext uiDispatcherContext, ILockManager lockManager)
        {
            _mediaManager = mediaManager;
            _uiDispatcherContext = uiDispatcherContext;
            _lockManager = lockManager;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// This is true only while SetData's try block runs and is reset in its finally, even when
        /// setting throws.
        /// </summary>
        internal bool IsSetInProgress { get; private set; }

        #endregion

        #region Other Members

        /// <summary>
        /// The patient pose is copied with its translation set to 0,0,0, so only its roll, pitch
        /// and yaw are kept. The volume pose keeps both rotation and X/Y/Z translation. The control
        /// points are copied into a new list of WPF Point3D values.
        /// </summary>
        internal static VolumeInfoSyncDataComplete GetData(IVolumeModel volumeModel)
        {
            Assertion.NotNull(volumeModel, () => volumeModel);

            return new VolumeInfoSyncDataComplete(
                volumeModel.PanoramaCurve.Spline.ControlPoints.Select(point3D => new System.Windows.Media.Media3D.Point3D(point3D.X, point3D.Y, point3D.Z)).ToList(),
                volumeModel.PanoramaCurve.Thickness,
                volumeModel.PanoramaCurve.Spline.RotationZ,
                volumeModel.PanoramaCurve.Spline.TranslationXY,
                new MediaModelTypes.Pose3D(volumeModel.PatientPoseRelativeToDevice.Value.Roll, volumeModel.PatientPoseRelativeToDevice.Value.Pitch, volumeModel.PatientPoseRelativeToDevice.Value.Yaw,
                    0, 0, 0),
                new MediaModelTypes.Pose3D(volumeModel.VolumePoseRelativeToDevice.Value.Roll, volumeModel.VolumePoseRelativeToDevice.Value.Pitch, volumeModel.VolumePoseRelativeToDevice.Value.Yaw,
                    volumeModel.VolumePoseRelativeToDevice.Value.X, volumeModel.VolumePoseRelativeToDevice.Value.Y, volumeModel.VolumePoseRelativeToDevice.Value.Z));
        }

        /// <summary>
        /// ToVolumeModel throws unless the volume is loaded, so a handler can only be attached to a
        /// loaded volume.
        /// </summary>
        public IDisposable AttachChangeHandler(VolumeMediaData source, Action<VolumeInfoSyncDataComplete> dataChangedCallback)
        {
            Assertion.NotNull(source, () => source);
            Assertion.NotNull(dataChangedCallback, () => dataChangedCallback);

            return new VolumeInfoSyncObserver(_uiDispatcherContext, ToVolumeModel(source), dataChangedCallback, this);
        }

        public VolumeInfoSyncDataComplete GetData(VolumeMediaData source)
        {
            Assertion.NotNull(source, () => source);

            return GetData(ToVolumeModel(source));
        }

        public void SetData(VolumeInfoSyncData dataToSet, VolumeMediaData target)
        {
            IList<Guid> acquiredLockPaths;
            IList<ILockInfo> acquiredLockInfos;

            var guid = target.Info.Guid;
            // Asks for Write level on this one media Guid. If the lock is refused, a LockException
            // is thrown before the try block. No data is changed and there is nothing to release.
            if (!_lockManager.ConditionallyAcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { { guid, LockLevel.Write } }, out acquiredLockPaths, out acquiredLockInfos))
            {
                throw new LockException($"The needed {LockLevel.Write.ToString().ToLower()} locks for the media with Guid '{guid}' could not be acquired.");
            }

            try
            {
                IsSetInProgress = true;

                var volumeModel = ToVolumeModel(target);
                bool hasPanData = dataToSet.HasPanData(), hasPatientPose = dataToSet.HasPatientPoseData();

                // Set Pan data.

                // Get the current values as defaults.
                if (hasPanData)
                {
                    // Each null field in dataToSet falls back to the current value, while Up,
                    // Height and SplineRoiOffset are always kept. For example, if only a thickness
                    // of 5 is supplied, the new region has thickness 5 and the old control points,
                    // rotation and translation.
                    volumeModel.PanoramaCurve = new PanoramaRegion(volumeModel.PanoramaCurve.Up, dataToSet.PanoramaCurveThickness ?? volumeModel.PanoramaCurve.Thickness,
                        volumeModel.PanoramaCurve.Height,
                        new OwsSpline(dataToSet.PanoramaCurveControlPoints ?? volumeModel.PanoramaCurve.Spline.ControlPoints,
                            dataToSet.PanoramaCurveRotationZ ?? volumeModel.PanoramaCurve.Spline.RotationZ, dataToSet.PanoramaCurveTranslationXy ?? volumeModel.PanoramaCurve.Spline.TranslationXY),
                        volumeModel.PanoramaCurve.SplineRoiOffset);
                }

                // Set patient pose data.
                if (hasPatientPose)
                {
                    // This writes through target.OwsVolumeModel rather than volumeModel. It
                    // replaces roll, pitch and yaw with the new values but keeps the
                    // device-relative X/Y/Z from the current pose.
                    var devicePose = target.OwsVolumeModel.PatientPoseRelativeToDevice;
                    target.OwsVolumeModel.PatientPoseRelativeToDevice = new VelnoLin.Tools.Types.Pose3D(dataToSet.PatientPose.Roll, dataToSet.PatientPose.Pitch, dataToSet.PatientPose.Yaw,
                        devicePose.Value.X, devicePose.Value.Y, devicePose.Value.Z);
                }

                // In order to not obscure the original 'LastChange' information we set the data back in calling 'IMediaBaseModel.Update' (and not via Action)..
                if (hasPanData || hasPatientPose)
                {
                    // Update is called only when pan or pose data was supplied, so an empty
                    // dataToSet leaves the model untouched.
                    volumeModel.Update();
                }
            }
            finally
            {
                IsSetInProgress = false;
                // Releases exactly the locks recorded by the acquire call, including when an
                // exception was thrown while setting.
                _lockManager.ReduceOrReleaseLocks(acquiredLockPaths, acquiredLockInfos);
            }
        }

        private IVolumeModel ToVolumeModel(VolumeMediaData source)
        {
            var volumeModel = _mediaManager.GetMediaModel<IVolumeModel>(source.Info.Guid);

            if (volumeModel == null || !volumeModel.IsLoaded)
            {
                // Both a missing model and one that is not loaded give the same plain Exception,
                // with the Guid in its message.
                throw new Exception($@"Volume with GUID {source.Info.Guid} not found or not loaded.");
            }

            return volumeModel;
        }

        #endregion

        #region Fields

        private readonly IMediaManager _mediaManager;
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly ILockManager _lockManager;

        #endregion
    }

    #endregion
}
