using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A slice projection of a volume that averages a slab of some thickness (e.g. a ceph view).
    /// </summary>
    public interface IMediaFrameVolThickSliceModel : IMediaFrameVolSliceProjection
    {
        /// <summary>
        /// The token the asynchronous renders of this frame watch; <see cref="CancelAsynchronousRendering"/> cancels it.
        /// </summary>
        CancellationToken AsynchronousRenderingToken { get; }

        /// <summary>Cancels the asynchronous renders of this frame that are running; later renders run again.</summary>
        void CancelAsynchronousRendering();
    }
}
