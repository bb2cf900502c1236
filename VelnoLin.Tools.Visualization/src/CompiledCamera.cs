using System;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Visualization
{
    /// <summary>
    /// A camera reduced to what a renderer needs: the view matrix (world to camera space) and the
    /// projection matrix (camera space to normalized device coordinates), WPF row-vector
    /// convention (point * matrix).
    /// </summary>
    public sealed class CompiledCamera
    {
        public CompiledCamera(Matrix3D viewMatrix, Matrix3D projectionMatrix)
        {
            ViewMatrix = viewMatrix;
            ProjectionMatrix = projectionMatrix;
        }

        public Matrix3D ViewMatrix { get; }

        public Matrix3D ProjectionMatrix { get; }

        /// <summary>
        /// View and projection applied one after the other.
        /// </summary>
        public Matrix3D ViewProjectionMatrix => Matrix3D.Multiply(ViewMatrix, ProjectionMatrix);

        public override string ToString() => $"CompiledCamera(view {ViewMatrix}, projection {ProjectionMatrix})";
    }
}
