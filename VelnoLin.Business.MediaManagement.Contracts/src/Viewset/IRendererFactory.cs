using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    /// <summary>
    /// Creates the renderer for a context it can handle.
    /// </summary>
    public interface IRendererFactory
    {
        bool CanHandle(object context);

        IRenderer CreateRenderer(object context);

        Type GetRendererType(object context);
    }
}
