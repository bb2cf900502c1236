using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering
{
    /// <summary>
    /// Gives the renderer of a frame.
    /// </summary>
    public interface IMediaFrameModelRenderService
    {
        IMediaFrameModelRenderer TryGetRenderer(IMediaFrameModel mediaFrame);
    }
}
