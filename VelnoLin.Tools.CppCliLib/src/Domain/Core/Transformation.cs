using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// A local transformation (model to parent space) that can hang below a parent transformable.
    /// The final matrix applies the local matrix first, then the parent's final matrix (WPF
    /// row-vector convention: point * Matrix * parent).
    /// </summary>
    public class Transformation
    {
        public Transformation()
        {
            Matrix = Matrix3D.Identity;
        }

        public Transformation(Matrix3D matrix)
        {
            Matrix = matrix;
        }

        /// <summary>
        /// The local matrix.
        /// </summary>
        public Matrix3D Matrix { get; set; }

        /// <summary>
        /// The object whose transformation this one is relative to; null for a root.
        /// </summary>
        public ITransformable Parent { get; set; }

        /// <summary>
        /// The local matrix followed by the chain of parent matrices.
        /// </summary>
        public Matrix3D GetFinalMatrix()
        {
            var matrix = Matrix;
            var parent = Parent?.CurrentTransform;
            if (parent != null && !ReferenceEquals(parent, this))
                matrix.Append(parent.GetFinalMatrix());
            return matrix;
        }

        /// <summary>
        /// The inverse of <see cref="GetFinalMatrix"/> (identity if it is not invertible).
        /// </summary>
        public Matrix3D GetInverseFinalMatrix()
        {
            var matrix = GetFinalMatrix();
            if (!matrix.HasInverse)
                return Matrix3D.Identity;
            matrix.Invert();
            return matrix;
        }

        /// <summary>
        /// A copy with the same local matrix and the same parent.
        /// </summary>
        public Transformation Clone()
        {
            return new Transformation(Matrix) { Parent = Parent };
        }
    }
}
