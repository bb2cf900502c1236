/*
 * Render view of a CadCam mesh. The mesh, transform and material are read-only. Opacity,
 * visibility, color, texture use, and vertex-order and normal swapping can all be adjusted. The
 * out type parameter makes the interface covariant in its mesh type.
 */
using Evvovik.Quatato.Domain;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Visualization
{
    public interface ISceneModelCadCamMesh<out TMesh>
    {
        RenderMaterial CurrentRenderMaterial { get; }

        TMesh Mesh { get; }

        Matrix3D Transform { get;}

        double Opacity { get; set; }

        bool Visible { get; set; }

        bool SwapVertexOrdering { get; set; }

        bool SwapNormals { get; set; }

        Vector3D Color { get; set; }

        bool UseTexture { get; set; }
    }
}
