using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
  public static class OrientedPlaneExtension
  {
    /// <summary>
    /// This method allows to transform a plane by a matrix. The matrix will be
    /// applied on all vectors and the point of the plane. If the matrix
    /// is affine, i.e. parallel lines stay parallel, the
    /// result should be of the intended type as well. This mean that it does
    /// not matter if the matrix is applied on the oriented plane first and then
    /// the transformation of the oriented plane to world gets applied or if
    /// the matrix is incorporated in a transformation description of the plane
    /// and then transformations are computed. In both cases the results should
    /// be equal.
    /// </summary>
    public static OrientedPlane Transform(this OrientedPlane plane, Matrix3D matrix)
    {
      // Matrix3D.Transform on a Vector3D ignores the translation part, so only P is moved by the
      // offset while the directions are only rotated/scaled.
      Point3D planePoint = matrix.Transform(plane.P);
      Vector3D u = matrix.Transform(plane.DirU);
      Vector3D v = matrix.Transform(plane.DirV);
      // DirN is recomputed from the transformed U and V rather than transformed itself, so under
      // non-uniform scaling it can differ from the transformed normal.
      return new OrientedPlane(planePoint, u, v);
    }
  }
}
