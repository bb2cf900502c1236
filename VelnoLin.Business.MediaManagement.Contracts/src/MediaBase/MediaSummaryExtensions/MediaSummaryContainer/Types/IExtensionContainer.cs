using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// A container of an extension medium (e.g. a plan) attached to an anchor medium.
    /// </summary>
    public interface IExtensionContainer : IMediaSummaryContainer
    {
        IMediaSummary Anchor { get; }

        IMediaSummary MediaSummary { get; }
    }
}
