/*
 * Holds a tube-shaped triangle mesh built around a sampled Catmull-Rom spline and keeps its
 * renderer in step. Construction and UpdateSpline both rebuild the mesh from the spline's sampled
 * points and normals. UpdateSpline then asks the first renderer, when it is a RendererSpline3D, to
 * reload the mesh. Activation adds that renderer.
 */
using VelnoLin.Tools.CppCliLib;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelSpline3D : SceneModel<Scene>
    {
        private VelnoLin.Tools.CppCliLib.TriangleMeshPosNormalFloatCli m_splineMesh;
        public SceneModelSpline3D(SceneModelConfig<Scene> config, CatmullRomSpline spline, uint slices, float thickness)
            : base(config)
        {
            bool flag = false;
            try
            {
                m_splineMesh = CreateSplineMesh(spline, slices, thickness);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public void UpdateSpline(CatmullRomSpline spline, uint slices, float thickness)
        {
            m_splineMesh = CreateSplineMesh(spline, slices, thickness);
            // Only the first renderer is checked. With no renderers, or one of a different type,
            // the new mesh is stored but nothing is refreshed.
            RendererSpline3D renderer = this.m_Renderers.Count > 0 ? this.m_Renderers[0] as RendererSpline3D : null;
            if (renderer != null)
            {
                renderer.InvalidateSplineMesh();
            }
        }

        public VelnoLin.Tools.CppCliLib.TriangleMeshPosNormalFloatCli SplineMesh
        {
            get { return m_splineMesh; }
        }

        protected override void OnActivate()
        {
            AddRenderer(new RendererSpline3D(base.RendererPriority, base.Scene, this));
        }

        private VelnoLin.Tools.CppCliLib.TriangleMeshPosNormalFloatCli CreateSplineMesh(CatmullRomSpline spline, uint slices, float thickness)
        {
            int num;
            uint num1;
            uint num2;
            TriangleMeshPosNormalFloatCli mesh = new TriangleMeshPosNormalFloatCli();
            // numInd is the number of segments, one less than the sample count. num3 is the angle
            // step in degrees, for example 45 for 8 slices.
            uint numInd = (uint)((int)spline.SampledPoints.Count - 1);
            double num3 = 360.0 / slices;

            num2 = 0;
            if (num2 < numInd + 1)
            {
                do
                {
                    Point3D point = spline.SampledPoints[(int)num2];
                    Vector3D normal = spline.SampledNormals[(int)num2];
                    Vector3D normal1 = new Vector3D(0, 0, 1);
                    // Rotating the normal about an axis perpendicular to it sweeps it round a
                    // circle in the plane perpendicular to rotationAxis. Each ring vertex is the
                    // sample point offset by the rotated normal scaled by thickness, and the
                    // rotated normal is also stored as the vertex normal.
                    Vector3D rotationAxis = Vector3D.CrossProduct(normal, normal1);

                    // inner circle
                    num1 = 0;
                    if ((uint)num1 < slices)
                    {
                        double num4 = (double)thickness;

                        do
                        {
                            RotateTransform3D rotate = new RotateTransform3D(new AxisAngleRotation3D(rotationAxis, num1 * num3));
                            Vector3D normal2 = rotate.Transform(normal);
                            Vector3D s = normal2 * num4;
                            Point3D point2 = point + s;
                            mesh.AddVertex(point2, normal2);

                            num1 = num1 + 1;
                        }
                        while (num1 < slices);
                    }
                    num2 = num2 + 1;
                }
                while (num2 < numInd + 1);
            }

            // faces
            if (0 < numInd)
            {
                // Vertices are laid out ring by ring, so ring i starts at index i * slices, and
                // num2 steps through those starts. Each quad between ring i and ring i + 1 yields
                // two triangles.
                num2 = 0;
                uint numIndTemp = numInd; // Copy `numInd` to local, so that we don't risk modifying it in the iteration below.
                do
                {
                    num = 0;

                    if (0u < slices)
                    {
                        do
                        {
                            // The modulo wraps the last quad back to index 0 of the ring. With 4
                            // slices, ring 0 and num = 3 give num6 = 0 and the faces (3, 0, 4) and
                            // (7, 3, 4).
                            int num6 = (int)(uint)(num + 1) % (int)slices + (int)num2;
                            mesh.CreateFace((int)(uint)num % (int)slices + (int)num2, num6, num6 + (int)slices);
                            mesh.CreateFace((int)num2 + num + (int)slices, (int)num2 + num, num6 + (int)slices);
                            num = num + 1;
                        }
                        while ((uint)num < slices);
                    }
                    num2 = num2 + slices;

                    // Adding 0xffffffff to a uint wraps round and subtracts one, so the loop runs
                    // once per segment.
                    numIndTemp = numIndTemp + 0xffffffff;
                }
                while ((uint)numIndTemp > 0);
            }
            mesh.CreateVertexIndices();
            return mesh;
        }
    }
}
