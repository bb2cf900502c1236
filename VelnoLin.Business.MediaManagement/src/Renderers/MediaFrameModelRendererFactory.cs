using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Rendering;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.Renderers
{
    /// <summary>
    /// Gives a <see cref="MediaFrameModelRenderer"/> for every frame that shows a medium.
    /// </summary>
    public class MediaFrameModelRendererFactory : IRendererFactory
    {
        private readonly OwsRasterImageSoftwareRenderer _softwareRenderer;

        public MediaFrameModelRendererFactory(OwsRasterImageSoftwareRenderer softwareRenderer)
        {
            _softwareRenderer = softwareRenderer ?? throw new ArgumentNullException(nameof(softwareRenderer));
        }

        public bool CanHandle(object context)
        {
            // Frames without a media root are refused, so CreateRenderer only sees frames with a
            // medium when callers ask this first.
            return context is IMediaFrameModel mediaFrame && mediaFrame.MediaRoot != null;
        }

        public IRenderer CreateRenderer(object context)
        {
            // The cast throws for a context that is not an IMediaFrameModel; callers check
            // CanHandle first.
            return new MediaFrameModelRenderer((IMediaFrameModel)context, _softwareRenderer);
        }

        public Type GetRendererType(object context)
        {
            // The same type for every context, whether or not CanHandle accepts it.
            return typeof(MediaFrameModelRenderer);
        }
    }
}
