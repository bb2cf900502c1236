using VelnoLin.Business.MediaManagement.Contracts.Viewset;

namespace VelnoLin.Tools.Extensions.Rendering.Contracts
{
    /// <summary>
    /// Lets modules add renderer factories to the render service (e.g. the viewset scan renderer).
    /// </summary>
    public interface IRenderServiceRegistrar
    {
        /// <summary>
        /// Adds <paramref name="rendererFactory"/>; the render service asks it for renderers of the
        /// contexts it can handle.
        /// </summary>
        void RegisterRendererFactory(IRendererFactory rendererFactory);
    }
}
