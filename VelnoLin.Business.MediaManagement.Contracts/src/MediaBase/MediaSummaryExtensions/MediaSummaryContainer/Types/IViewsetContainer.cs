namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a viewset (a series of images laid out in view boxes).
    /// </summary>
    public interface IViewsetContainer : IMediaSummaryContainer
    {
    }
}
