using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.Renderers
{
    /// <summary>
    /// Gives a <see cref="MediaBaseModelRenderer"/> for every medium. It is registered first, so a
    /// module's factory for some media (e.g. viewset scans) takes precedence where it handles them.
    /// </summary>
    public class MediaBaseModelRendererFactory : IRendererFactory
    {
        public bool CanHandle(object context)
        {
            return context is IMediaBaseModel;
        }

        public IRenderer CreateRenderer(object context)
        {
            return new MediaBaseModelRenderer((IMediaBaseModel)context);
        }

        public Type GetRendererType(object context)
        {
            return typeof(MediaBaseModelRenderer);
        }
    }
}
