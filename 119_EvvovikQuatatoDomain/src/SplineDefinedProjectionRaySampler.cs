/*
 * Builds the view rays for a projection that follows a spline ROI. Each column x is a sampled
 * spline point, counted from the index of RoiStart. Each row y is a height step above StartZ.
 * Every ray runs along the sampled normal across the ROI thickness, shifted by RoiOffsetNormal,
 * and is then mapped to world space. The constructor fixes the start index, the size and the
 * transform once. The spline samples, thickness and offset are read again on every call.
 * GetIterationRay builds one bounds-checked ray, and GetAllRays fills the whole Width by Height
 * block.
 */
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    public class SplineDefinedProjectionRaySampler<RoiType> : IRaySampler
        where RoiType : SplineDefinedRoi
    {
        #region Members
        readonly int m_startIndex;
        readonly double m_HeightSampling;
        readonly RoiType m_Roi;
        readonly double m_StartZ;
        readonly double m_SamplingAlongRay;
        Matrix3D m_ModelToWorld;

        #endregion
        #region Properties

        public int Height { get; private set; }

        public int Width { get; private set; }
        #endregion

        public SplineDefinedProjectionRaySampler(RoiType roi, double startZ, double height, double heightSampling, double samplingAlongRay, Matrix3D additionalTransform)
        {
            m_Roi = roi;
            m_StartZ = startZ;
            m_HeightSampling = heightSampling;
            m_SamplingAlongRay = samplingAlongRay;
            // Height truncates: a height of 10 with heightSampling 3 gives 3 rows.
            Height = (int)(height / heightSampling);
            m_startIndex = (int)m_Roi.Spline.ParamToSamplingIndex(m_Roi.RoiCoordToSplineParam(m_Roi.RoiStart));
            var endIndex = (int)m_Roi.Spline.ParamToSamplingIndex(m_Roi.RoiCoordToSplineParam(m_Roi.RoiEnd)) + 1;
            // Width counts up to one past the end index. For start 4 and end 10, endIndex is 11
            // and Width is 8, so columns read sample indices 4 to 11.
            Width = endIndex - m_startIndex + 1;
            m_ModelToWorld = m_Roi.CurrentTransform.GetFinalMatrix();
            // Append applies additionalTransform after the ROI transform.
            m_ModelToWorld.Append(additionalTransform);
        }

        public IterationVectorCLI GetIterationRay(int x, int y)
        {
            IterationVectorCLI ray = new IterationVectorCLI();

            // Row y sits at z = StartZ + y * HeightSampling in model space: with StartZ 2,
            // sampling 0.5 and y 4, z is 4.
            var verticalOffset = new Vector3D(0, 0, m_StartZ + y * m_HeightSampling);

            if (m_Roi.Spline.SampledPoints.Count > x + m_startIndex && m_Roi.Spline.SampledNormals.Count > x + m_startIndex)
            {
                var samplingPoint = m_Roi.Spline.SampledPoints[x + m_startIndex];
                var normal = m_Roi.Spline.SampledNormals[x + m_startIndex];
                var halfThickness = m_Roi.Thickness * 0.5;
                // This single-ray path applies RoiOffsetNormal, like GetAllRays.
                var offset = m_Roi.RoiOffsetNormal;
                var splinePoint = samplingPoint + verticalOffset + normal * offset;
                var lengthVector = normal * halfThickness;
                // The ray is centred on the offset point and extends half the thickness each way
                // along the normal.
                ray.Start = m_ModelToWorld.Transform(splinePoint - lengthVector);
                ray.End = m_ModelToWorld.Transform(splinePoint + lengthVector);
                var direction = ray.End - ray.Start;
                direction.Normalize();
                double maxCoordArrayDir = Math.Max(Math.Abs(direction.X), Math.Max(Math.Abs(direction.Y), Math.Abs(direction.Z)));
                // The step count follows the dominant axis of the world direction. With thickness
                // 10, sampling 0.5 and a largest component of 0.8, 10 / 0.4 = 25, plus 1 gives 26.
                ray.NumberOfSamples = (uint)(m_Roi.Thickness / (m_SamplingAlongRay * maxCoordArrayDir)) + 1;
            }
            else
            {
                // Reached when x is past the end of the sampled points or normals.
                throw new ArithmeticException($"Internal out of bounds error computing panorama projection at {x}, {y}. Spline sampled points have length: {m_Roi.Spline.SampledPoints.Count}");
            }

            return ray;
        }

        public IterationVectorBlockCLI GetAllRays()
        {
            IterationVectorBlockCLI rays = new IterationVectorBlockCLI()
            {
                Start = new Point3D[Width, Height],
                End = new Point3D[Width, Height],
                NumberOfSamples = new uint[Width, Height]
            };

            // Rows form the outer loop, so each row's vertical offset is built once.
            for (int y = 0; y < Height; y++)
            {
                var verticalOffset = new Vector3D(0, 0, m_StartZ + y * m_HeightSampling);

                for (int x = 0; x < Width; x++)
                {
                    // Unlike GetIterationRay, no bounds check comes before these reads.
                    var samplingPoint = m_Roi.Spline.SampledPoints[x + m_startIndex];

                    var normal = m_Roi.Spline.SampledNormals[x + m_startIndex];
                    var halfThickness = m_Roi.Thickness * 0.5;
                    var offset = m_Roi.RoiOffsetNormal;
                    var splinePoint = samplingPoint + verticalOffset + normal * offset;
                    var lengthVector = normal * halfThickness;
                    rays.Start[x, y] = m_ModelToWorld.Transform(splinePoint - lengthVector);
                    rays.End[x, y] = m_ModelToWorld.Transform(splinePoint + lengthVector);
                    var direction = rays.End[x, y] - rays.Start[x, y];
                    direction.Normalize();
                    double maxCoordArrayDir = Math.Max(Math.Abs(direction.X), Math.Max(Math.Abs(direction.Y), Math.Abs(direction.Z)));
                    rays.NumberOfSamples[x, y] = (uint)(m_Roi.Thickness / (m_SamplingAlongRay * maxCoordArrayDir)) + 1;
                }
            }
            return rays;
        }
    }
}
