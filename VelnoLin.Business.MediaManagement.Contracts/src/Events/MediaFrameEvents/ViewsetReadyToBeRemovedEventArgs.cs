using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    /// <summary>
    /// The viewset that can be removed.
    /// </summary>
    public sealed class ViewsetReadyToBeRemovedEventArgs
    {
        public ViewsetReadyToBeRemovedEventArgs(Guid viewsetGuid)
        {
            ViewsetGuid = viewsetGuid;
        }

        public Guid ViewsetGuid { get; }
    }
}
