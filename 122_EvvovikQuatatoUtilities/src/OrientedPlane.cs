using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
  /// <summary>
  /// Plane object spanning an area in 3D. This object does not store transformation
  /// information like a rotation matrix. It does not have any free translation and axis rotation
  /// degrees of freedom. The plane is located by a point P which corresponds to its left corner.
  /// Two vectors describe the areas sides. The area
  /// could be reachable from P via P +/- DirU +/- DirV.
  /// OrientedPlane objects represent a fixed rectangle in 3D. It will not have any information about
  /// its pixel size. An OrientedPlane object does not have any degrees of freedom.
  /// The plane's normal is defined as DirN = DirU \times DirV.
  /// 
  /// </summary>
  public struct OrientedPlane
  {
    private Point3D _p;
    private readonly Vector3D _dirU;
    private readonly Vector3D _dirV;

    public OrientedPlane(Point3D p, Vector3D dirU, Vector3D dirV)
    {
      _p = p;
      _dirU = dirU;
      _dirV = dirV;
    }

    public Point3D P
    {
      get
      {
        return _p;
      }
      set
      {
        _p = value; 
      }
    }

    /// <summary>
    /// Not normalized. Its length is |U|·|V|·sin of the angle between them, and it is zero when U
    /// and V are parallel.
    /// </summary>
    public Vector3D DirN
    {
      get
      {
        return Vector3D.CrossProduct(DirU, DirV);
      }
    }

    public Vector3D DirU
    {
      get
      {
        return _dirU;
      }
    }

    public Vector3D DirV
    {
      get
      {
        return _dirV;
      }
    }

    public override string ToString()
    {
      return String.Format("OrientedPlane (P:{0} DirU:{1} DirV:{2})",
        P,
        DirU,
        DirV);
    }

    public override bool Equals(object obj)
    {
      if (obj == null || (this.GetType() != obj.GetType()))
      {
        return false;
      }

      OrientedPlane op = (OrientedPlane) obj;

      // Exact double comparison. Planes that differ only by rounding are unequal.
      return P.Equals(op.P) && DirU.Equals(op.DirU) && DirV.Equals(op.DirV);
    }

    public override int GetHashCode()
    {
      // Equal planes give equal hashes, because the same three members are combined as in Equals.
      return P.GetHashCode() + 17*DirU.GetHashCode() + 31*DirV.GetHashCode();
    }

    /// <summary>
    /// This method creates a transformation matrix that transforms a model such
    /// that  it is aligned in the direction of the three orthogonal directions
    /// P + U + V + DirN(U, V). Use this method to create models that are
    /// alligned with the OrientedRect without the need to use special paramters required
    /// for in-Extrusions.
    /// </summary>
    /// <returns></returns>
    public Matrix3D GetToWorldTransformation()
    {
      // A default WPF Matrix3D is the identity, so entries not set here keep identity values.
      Matrix3D m = new Matrix3D();
      Point3D p = P;
      Vector3D u = DirU;
      Vector3D v = DirV;
      Vector3D n = DirN;

      // Rows hold U, V and N. With WPF's row-vector convention, local x, y and z map to U, V and
      // DirN, keeping their lengths, so the result scales unless U and V are unit length.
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

      // Rotation/scale is applied first, then the translation, so the local origin lands on P.
      return Matrix3D.Multiply(m, translation);
    }
  }
}
