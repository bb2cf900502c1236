
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a projection computed from another medium (its parent link).
    /// </summary>
    public interface IProjectionContainer : IMediaSummaryContainer
    {
        IMediaSummaryContainer ParentLink { get; }
    }
}
