/*
 * Minimal render view of a mesh: mesh, transform and material are read-only, and opacity is
 * adjustable.
 */
using Evvovik.Quatato.Domain;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Visualization
{
    public interface ISceneModelMesh<out TMesh>
    {
        RenderMaterial CurrentRenderMaterial { get; }

        TMesh Mesh { get; }

        Matrix3D Transform { get;}

        double Opacity { get; set; }
    }
}
