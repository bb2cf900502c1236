using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
  /// <summary>
  /// Contains the transformation information describing the position of an rectangle
  /// in 3D. Is an atleast valid arrangement when 
  /// DirU + P and DirV + P form a right angle and =0 can be
  /// obtained if the vectors are moved to the same origin.
  /// The rectangle is located by a point P which corresponds to its left corner.
  /// Two vectors describe the rectangle's sides. The rectangle 
  /// could be reachable from P via P + U + V.
  /// 
  /// DirNorm = CrossProd(U,V) should fix the remaining degree of freedom. Use
  /// Normalize to normalize the vectors. This could change the direction of the Norm!
  /// OrientedRect objects represent a fixed rectangle in 3D. It will not have any information about
  /// its pixel size.
  /// </summary>
  public struct OrientedRectangle
  {
    /// <summary>
    /// An axial oriented rectangle.
    /// </summary>
    public static readonly OrientedRectangle Axial;

    /// <summary>
    /// An axial oriented rectangle, which is flipped in one axis.
    /// </summary>
    public static readonly OrientedRectangle FlippedAxial;

    /// <summary>
    /// A sagittal orientated rectangle.
    /// </summary>
    public static readonly OrientedRectangle Sagittal;

    /// <summary>
    /// The flipped sagittal orientation.
    /// </summary>
    public static readonly OrientedRectangle FlippedSagittal;

    /// <summary>
    /// A coronal orienteded rectangle.
    /// </summary>
    public static readonly OrientedRectangle Coronal;

    /// <summary>
    /// The flipped coronal orientation.
    /// </summary>
    public static readonly OrientedRectangle FlippedCoronal;

    /// <summary>
    /// Public mutable fields. Copies of this struct are independent, so changing a copy leaves the
    /// original unchanged.
    /// </summary>
    public Point3D P;
    public Vector3D U;
    public Vector3D V;

    public override string ToString()
    {
      return string.Format("OrientedRect. (P:{0} U:{1} V:{2})", P, U, V);
    }

    public override bool Equals(object obj)
    {
      if (obj == null || GetType() != obj.GetType())
      {
        return false;
      }

      OrientedRectangle other = (OrientedRectangle) obj;
      // Exact component comparison, so rounding differences make rectangles unequal.
      if (!P.Equals(other.P))
      {
        return false;
      }

      if (!U.Equals(other.U))
      {
        return false;
      }

      return V.Equals(other.V);
    }

    public override int GetHashCode()
    {
      return P.GetHashCode() + 17*U.GetHashCode() + 31*V.GetHashCode();
    }

    /// <summary>
    /// This method creates a transformation matrix that transforms a model such
    /// that  it is aligned in the direction of the three orthogonal directions
    /// P + U + V + DirNorm. Use this method to create models that are
    /// alligned with the OrientedRect without the need to use special parameters required
    /// for in-Extrusions.
    /// </summary>
    /// <returns></returns>
    public Matrix3D GetToWorldTransformation()
    {
      Matrix3D m = new Matrix3D();
      Point3D p = P;
      Vector3D u = U;
      Vector3D v = V;

      // Local copies are normalized, so the transform has unit axes regardless of the rectangle's
      // size, unlike OrientedPlane's. A zero-length U or V gives NaN components.
      u.Normalize();
      v.Normalize();

      // Computed from the normalized axes. This is a right-handed normal only when U and V are
      // perpendicular. Otherwise its length is sin of the angle before normalizing.
      Vector3D n = Vector3D.CrossProduct(u, v);
      n.Normalize();
      
      // Rows are U, V and N, so under WPF's row-vector convention local x, y and z map onto them.
      m.M11 = u.X;
      m.M12 = u.Y;
      m.M13 = u.Z;

      m.M21 = v.X;
      m.M22 = v.Y;
      m.M23 = v.Z;

      m.M31 = n.X;
      m.M32 = n.Y;
      m.M33 = n.Z;

      m.M44 = 1;

      Matrix3D translation = new Matrix3D();
      translation.OffsetX = p.X;
      translation.OffsetY = p.Y;
      translation.OffsetZ = p.Z;

      // Applied after the rotation, placing the local origin at P.
      return Matrix3D.Multiply(m, translation);
    }

    public Vector3D Normal()
    {
      // Parallel or zero U and V give a zero cross product, and normalizing that yields NaN.
      Vector3D v = Vector3D.CrossProduct(U, V);
      v.Normalize();
      return v;
    }
  }
}
