/*
 * Holds a volume scan's voxel size, data properties, ID and transformation, plus the
 * IVolumeSupplier that holds the voxel data. SetExternalDataSupplier swaps the supplier and lets a
 * new supplier of a different type take over any loaded volume. Dispose defers releasing the
 * supplier's data until the queued volume-access tasks have finished. TRACE is defined so the
 * Trace output in the release callback is compiled in.
 */
#define TRACE

using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Extensions;
using SA = Evvovik.Quatato.Domain;

using System.Threading.Tasks;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Evvovik.Quatato.Domain
{
    public class VolumeScan : IExternalDataOwner, IDisposable, ITransformable
    {
        private readonly Transformation _mCurrentTransform;

        public virtual VolumeDataProperties DataProperties
        {
            get
            {
                return _dataProperties;
            }
            private set
            {
                _dataProperties = value;
            }
        }

        public virtual Guid OriginalID
        {
            get
            {
                return _originalId;
            }
            private set
            {
                _originalId = value;
            }
        }

        public virtual IVolumeSupplier VolumeSupplier
        {
            get
            {
                return _volumeSupplier;
            }

            set
            {
                _volumeSupplier = value;
            }
        }

        public virtual Size3D VoxelSize
        {
            get
            {
                return _voxelSize;
            }
            private set
            {
                _voxelSize = value;
            }
        }

        /// <summary>
        /// The release is enqueued rather than run at once, so it happens after the pending
        /// volume-access tasks; with no supplier, nothing is queued.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (VolumeSupplier != null)
                    VolumeAccessTasks.Instance.EnqueueWhenAllFinished(DisposeTask);
            }
        }

        [IgnoreDataMember]
        public virtual Transformation CurrentTransform
        {
            get
            {
                return _mCurrentTransform;
            }
            // Assigning does not replace the returned object: the value is wrapped in a
            // BasicTransform and set as Parent, so callers of the getter keep seeing the same
            // instance.
            set
            {
                _mCurrentTransform.Parent = new BasicTransform(value);
            }
        }

        #region < Disposing Pattern Methods >

        // source: https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
        public virtual void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <exception cref="InvalidCastException"></exception>
        public virtual void SetExternalDataSupplier(IExternalDataSupplier dataSupplier)
        {
            try
            {
                // A supplier that does not implement IVolumeSupplier throws here, and the
                // exception is handled below.
                IVolumeSupplier supplier = (IVolumeSupplier)dataSupplier;
                // Data is handed over only when the runtime types differ and the old supplier
                // holds a volume; a supplier of the same type simply replaces the old one.
                if (this.VolumeSupplier != null)
                    if (this.VolumeSupplier.GetType() != supplier.GetType())
                    {
                        if (this.VolumeSupplier.GetVolume() != null)
                            supplier.TakeOverData(this.VolumeSupplier);
                    }
                this.VolumeSupplier = supplier;
            }
            catch (InvalidCastException)
            {
                // A failed cast leaves the scan without a supplier instead of keeping the previous
                // one.
                this.VolumeSupplier = null;
            }
        }

        /// <summary>
        /// Ignores the finished tasks it receives and reads VolumeSupplier when it runs, so it
        /// releases whichever supplier is set at that moment.
        /// </summary>
        private void DisposeTask(Task[] tasks)
        {
            Trace.WriteLine("Calling VolumeSupplier.ReleaseData()");
            this.VolumeSupplier.ReleaseData();
        }
        private VolumeDataProperties _dataProperties;
        private Guid _originalId;
        private IVolumeSupplier _volumeSupplier;
        private Size3D _voxelSize;
    }
}
