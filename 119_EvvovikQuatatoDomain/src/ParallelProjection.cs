/*
 * Casts parallel rays through an oriented box region along the box's local Z axis. A pixel index
 * is scaled by the sampling steps into box-local units, placed at z = 0 and moved by the region's
 * final matrix. The ray direction is the box depth, transformed the same way. GetIterationRay adds
 * a sample count to such a ray so the depth can be stepped through. Clone copies the region, so
 * changing the copy's box leaves this projection untouched.
 */
using System;
using System.Linq;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    public class ParallelProjection : Projection, IRaySampler
    {
        public ParallelProjection(BoxRoi roi)
        {
            Roi = roi;

            Thickness = roi.Box.SizeZ;
            // This sets a default step of one third of a unit per pixel and per depth sample, so a
            // box 30 wide gives a PixelWidth of 90.
            SamplingU = SamplingV = SamplingW = 1.0 / 3.0;
        }

        private BoxRoi m_Roi;

        public BoxRoi Roi
        {
            get { return m_Roi; }
            private set { m_Roi = value; }
        }

        public double Width { get { return Roi.Box.SizeX; } }
        public double Height { get { return Roi.Box.SizeY; } }
        /// <summary>
        /// Adding 0.5 before the int cast rounds to the nearest pixel for non-negative sizes. For
        /// example, a width of 10 at a step of 1/3 gives 30.5, which becomes 30.
        /// </summary>
        public int PixelWidth { get { return (int)(Width / SamplingU + 0.5); } }
        public int PixelHeight { get { return (int)(Height / SamplingV + 0.5); } }

        public IterationVectorCLI GetIterationRay(int x, int y)
        {
            Ray ray = GetRay(x, y);

            IterationVectorCLI iv = new IterationVectorCLI();

            iv.Start = ray.Start;
            iv.End = ray.End;

            Vector3D dir = ray.NormalizedDirection;

            // The largest absolute component of the unit direction lies between about 0.577 and 1.
            // Scaled by SamplingW, it sets the step length.
            double hfg = Math.Max(Math.Abs(dir.X), Math.Max(Math.Abs(dir.Y), Math.Abs(dir.Z)));
            hfg = hfg * SamplingW;

            Rect3D r = Roi.Box;
            // For an axis-aligned ray, the step is 1/3. A depth of 9 then gives 27 + 1 = 28
            // samples.
            iv.NumberOfSamples = (uint)(r.SizeZ / hfg) + 1;
            return iv;
        }

        public ParallelProjection Clone()
        {
            ParallelProjection clone = (ParallelProjection)this.MemberwiseClone();
            // MemberwiseClone shares the Roi reference, so the region is cloned separately.
            clone.Roi = (BoxRoi)this.Roi.Clone();
            return clone;
        }

        public override Ray GetRay(Point position)
        {
            Matrix3D tmatrix = Roi.CurrentTransform.GetFinalMatrix();

            Ray ray = new Ray();

            Point3D posStart = new Point3D(position.X, position.Y, 0);
            posStart = tmatrix.Transform(posStart);

            // The direction has the box depth as its length before the transform, so its scale
            // follows the region's matrix.
            Vector3D direction = new Vector3D(0, 0, Roi.Box.SizeZ);
            direction = tmatrix.Transform(direction);

            ray.Start = posStart;
            ray.Direction = direction;

            return ray;
        }

        public override Ray GetRay(int x, int y)
        {
            // This converts grid indices into box-local units.
            return GetRay(new Point(x * SamplingU, y * SamplingV));
        }
    }
}
