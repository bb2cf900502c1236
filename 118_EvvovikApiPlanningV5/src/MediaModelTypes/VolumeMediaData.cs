namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    using System;
    using System.Threading;
    using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Processing;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Types;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Services.ReadWriteLockService.Contracts;

    /// <summary>
    ///     Represents dental volume data.
    /// </summary>
    public sealed class VolumeMediaData : MediaDataBase
    {
        private readonly IVolumeModel _volumeModel;
        /// <summary>
        /// Set on the first Unpin call only; Interlocked keeps a second or concurrent ReleaseLock
        /// from unpinning the model again.
        /// </summary>
        private int _unpinFlag;

        internal VolumeMediaData(IVolumeModel volumeModel, VolumeMediaInfo info, VolumeHeaderInfo volumeHeader, LockLevel lockLevel, Action unlock, ILogger logger)
            : base(lockLevel, volumeModel.Guid, unlock, logger)
        {
            // Info is taken once when the volume is loaded and is not refreshed if the model
            // changes later.
            Info = info;
            VolumeHeader = volumeHeader;
            _volumeModel = volumeModel;
        }

        /// <summary>
        ///     Gets the meta information (this information will always be available).
        /// </summary>
        public VolumeMediaInfo Info { get; }

        public VolumeHeaderInfo VolumeHeader { get; }

        /// <summary>
        ///     Gets the single bone reference value (gray scale value) that is defined for this volume.
        /// </summary>
        /// <value>
        ///     The bone reference value.
        /// </value>
        public int BoneReferenceValue => (int) _volumeModel.EffectiveGrayscaleAdjustment.BoneShiftValue;

        internal IVolumeModel OwsVolumeModel => _volumeModel;

        /// <summary>
        ///     Gets the acquisition information.
        /// </summary>
        /// <returns>Returns the acquisition information.</returns>
        public VolumeAcquisitionInfo GetAcquisitionInfo()
        {
            // Missing acquisition info or missing general info both yield an empty
            // VolumeAcquisitionInfo rather than null.
            if (_volumeModel.AcquisitionInfo == null)
            {
                return new VolumeAcquisitionInfo();
            }

            if (_volumeModel.AcquisitionInfo.General == null)
            {
                return new VolumeAcquisitionInfo();
            }

            var materials = new System.Collections.Generic.List<MaterialInformation>();

            // VolumeSpecific is dereferenced without a null check here, unlike the
            // null-conditional access used in the return below.
            foreach (IMaterialInformation materialInformation in _volumeModel.AcquisitionInfo.VolumeSpecific.MaterialInformation)
            {
                materials.Add(new MaterialInformation(materialInformation.DeveloperReadableName, (float)materialInformation.AttenuationAt50KeV,
                    (ushort)materialInformation.Mean, (float?)materialInformation.Sigma));
            }

            return new VolumeAcquisitionInfo(_volumeModel.AcquisitionInfo.General.Hardware,
                _volumeModel.AcquisitionInfo.General.ImageProcessingSoftwareVersion, _volumeModel.AcquisitionInfo.General.AcquisitionDateTime,
                _volumeModel.AcquisitionInfo.VolumeSpecific?.SpatialInformation?.IncisalPoint,
                _volumeModel.AcquisitionInfo.VolumeSpecific?.SpatialInformation?.Origin, materials);
        }

        /// <summary>
        ///     Releases manually locked resources (e.g. for background bitmap generation).
        /// </summary>
        /// <inheritdoc />
        public override void ReleaseLock()
        {
            // Unpin runs before the base release so the model is unpinned first; thanks to the
            // flag it has effect only once per instance.
            Unpin();
            base.ReleaseLock();
        }

        public nint[] GetVolumeSlices()
        {
            return _volumeModel.GetVolumeSlices();
        }

        /// <summary>
        /// Gets the value of the volume voxel at the volume index.
        /// </summary>
        /// <param name="voxelIndex">Position of the voxel in 3d volume space.</param>
        /// <returns>Copy of the voxel value.</returns>
        public byte[] GetVoxel(Point3D voxelIndex)
        {
            // The voxel index is passed on as-is; any rounding of fractional coordinates is left
            // to the model.
            int x = (int)voxelIndex.X, y = (int)voxelIndex.Y, z = (int)voxelIndex.Z;
            if (x < 0 || y < 0 || z < 0 || x >= _volumeModel.VoxelCountX || y >= _volumeModel.VoxelCountY || z >= _volumeModel.VoxelCountZ)
            {
                throw new ArgumentOutOfRangeException(nameof(voxelIndex), $"The voxel index {voxelIndex} lies outside the volume.");
            }

            var bytesPerVoxel = _volumeModel.BytesPerVoxel;
            var voxel = new byte[bytesPerVoxel];
            var slice = _volumeModel.GetVolumeSlices()[z];
            System.Runtime.InteropServices.Marshal.Copy(IntPtr.Add(slice, ((y * _volumeModel.VoxelCountX) + x) * bytesPerVoxel), voxel, 0, bytesPerVoxel);
            return voxel;
        }

        /// <summary>
        /// Gets the voxel index for a given point in volume space.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="z">The z coordinate.</param>
        /// <returns>The index of the voxel.</returns>
        public Point3D GetVoxelIndex(double x, double y, double z)
        {
            // Volume space is measured from the first voxel's corner in the voxel sizes.
            return new Point3D((int)Math.Floor(x / _volumeModel.VoxelSizeX), (int)Math.Floor(y / _volumeModel.VoxelSizeY), (int)Math.Floor(z / _volumeModel.VoxelSizeZ));
        }

        private void Unpin()
        {
            // Only the call that moves the counter from 0 to 1 proceeds; every later call returns
            // here.
            if (Interlocked.Increment(ref _unpinFlag) != 1)
            {
                return;
            }

            _volumeModel.Unpin();
        }
    }
}
