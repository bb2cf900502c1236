/*
 * Exposes a read-write RenderModes3D setting for a rendered object.
 */
namespace Evvovik.Quatato.Visualization
{
    public interface IRenderModes
    {
        RenderModes3D RenderModes { get; set; }
    }
}
