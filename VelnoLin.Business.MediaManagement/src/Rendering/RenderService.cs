using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Business.MediaManagement.Rendering
{
    /// <summary>
    /// The render service: hands out renderers from the renderer factories the modules register
    /// (<see cref="IRenderServiceRegistrar"/>). For a render target (a frame or a medium) the
    /// factory registered last that handles it and whose renderer is of the asked type creates the
    /// renderer; with none, there is no renderer (null).
    /// </summary>
    public class RenderService : IRenderService, IRenderServiceRegistrar
    {
        private readonly object _sync = new object();
        private readonly List<IRendererFactory> _rendererFactories = new List<IRendererFactory>();

        public void RegisterRendererFactory(IRendererFactory rendererFactory)
        {
            if (rendererFactory == null)
                throw new ArgumentNullException(nameof(rendererFactory));

            lock (_sync)
            {
                if (!_rendererFactories.Contains(rendererFactory))
                    _rendererFactories.Add(rendererFactory);
            }
        }

        public IMediaFrameModelRenderer TryGetRenderer(IMediaFrameModel mediaFrame)
        {
            return TryGetRenderer<IMediaFrameModelRenderer>(mediaFrame);
        }

        public TRenderer TryGetRenderer<TRenderer>(object renderTarget) where TRenderer : class
        {
            if (renderTarget == null)
                return null;

            List<IRendererFactory> factories;
            lock (_sync)
            {
                factories = _rendererFactories.AsEnumerable().Reverse().ToList();
            }

            foreach (var factory in factories)
            {
                if (!factory.CanHandle(renderTarget))
                    continue;

                var rendererType = factory.GetRendererType(renderTarget);
                if (rendererType != null && !typeof(TRenderer).IsAssignableFrom(rendererType))
                    continue;

                if (factory.CreateRenderer(renderTarget) is TRenderer renderer)
                    return renderer;
            }

            return null;
        }

        /// <summary>
        /// Renders the frame at <paramref name="size"/> with its overlays unscaled and at the
        /// renderer's own resolution; the renderer is disposed afterwards.
        /// </summary>
        public BitmapSource Render(IMediaFrameModel mediaFrame, Size size)
        {
            var renderer = TryGetRenderer(mediaFrame);
            if (renderer == null)
                return null;

            using (renderer)
            {
                return renderer.Render(size, VisualScaling.None, null, out _);
            }
        }
    }
}
