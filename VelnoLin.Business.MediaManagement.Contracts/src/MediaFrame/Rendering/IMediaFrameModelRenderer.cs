using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering
{
    /// <summary>
    /// Renders a frame into bitmaps.
    /// </summary>
    public interface IMediaFrameModelRenderer : IDisposable
    {
    }
}
