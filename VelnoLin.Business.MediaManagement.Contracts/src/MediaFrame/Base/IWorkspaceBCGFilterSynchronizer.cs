
namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Keeps brightness, contrast, gamma and filters in step between the frames of a workspace.
    /// </summary>
    public interface IWorkspaceBCGFilterSynchronizer
    {
        void StoreSettingsOfMediaFrame(IMediaFrameModel mediaFrame);

        void LoadSettingsForMediaFrame(IMediaFrameModel mediaFrame);
    }
}
