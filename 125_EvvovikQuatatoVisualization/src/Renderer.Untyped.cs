
namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A Renderer knows how to render itself and its renderables.
    /// </summary>
    public abstract class Renderer : RendererBase
    {
        /// <summary>
        /// Priority and scene are passed straight to the base class.
        /// </summary>
        protected Renderer(PriorityInfo priority, Scene scene) : base(priority, scene)
        {
        }
    }
}
