
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Tells whether there is memory enough for a workflow step.
    /// </summary>
    public interface IMediaWorkflowMemoryChecker
    {
        bool IsEnoughMemoryAvailableToImportMedia(long sizeInBytes);
    }
}
