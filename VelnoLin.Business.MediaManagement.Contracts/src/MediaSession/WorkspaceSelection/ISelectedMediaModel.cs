using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Media selected in the open-media control.
    /// </summary>
    public interface ISelectedMediaModel
    {
        IMediaSummaryContainer MediaSummary { get; }
    }
}
