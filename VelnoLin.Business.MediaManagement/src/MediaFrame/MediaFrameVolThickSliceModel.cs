using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// A frame showing a slab of a volume averaged across its <see cref="Thickness"/> (e.g. a
    /// ceph view), centred on the plane through the focus point.
    /// </summary>
    public class MediaFrameVolThickSliceModel : MediaFrameVolSliceProjectionBase, IMediaFrameVolThickSliceModel, IMediaFrameBoxRoiFocusPoint
    {
        private static readonly RangeWithDefault<double> DefaultThicknessRange = RangeWithDefault.Of(0.0, 500.0, 10.0);

        private double _thickness;
        private CancellationTokenSource _asynchronousRendering = new CancellationTokenSource();

        public MediaFrameVolThickSliceModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs)
        {
            _thickness = ThicknessRange.DefaultValue;
        }

        public override VolumeProjectionType ProjectionType => VolumeProjectionType.SliceThick;

        /// <summary>The slab thickness (mm), kept in <see cref="ThicknessRange"/>.</summary>
        public double Thickness
        {
            get { return _thickness; }
            set { CompareSetRaiseProperty(ref _thickness, ThicknessRange.ClampValue(value)); }
        }

        public virtual RangeWithDefault<double> ThicknessRange => DefaultThicknessRange;

        public CancellationToken AsynchronousRenderingToken => _asynchronousRendering.Token;

        public void CancelAsynchronousRendering()
        {
            // The renders running now watch the old token; the next renders get a fresh one.
            var running = Interlocked.Exchange(ref _asynchronousRendering, new CancellationTokenSource());
            running.Cancel();
            running.Dispose();
        }
    }
}
