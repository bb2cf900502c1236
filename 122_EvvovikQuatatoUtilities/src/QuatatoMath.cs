/*
 * Standalone numeric helpers: an unnormalized Gaussian, linear interpolation, unit conversions and
 * vector routines for perpendiculars, planes and signed angles. No state is shared. CalculatePlane
 * builds on the private direction helpers and IsVectorValid.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities;

/// <summary>
///     A collection of extra mathematical functions for the CLR.
/// </summary>
public static class QuatatoMath
{
    /// <summary>
    ///     The millimeters per inch relationship
    /// </summary>
    public const double MmPerInch = 25.4;

    public static double Gauss(double x, double stdDev)
    {
        // The peak at x = 0 is 1, and x equal to stdDev gives exp(-0.5), about 0.61.
        var r = x / stdDev;
        return Math.Exp(-0.5 * r * r);
    }

    public static double Linear(double x0, double x1, double w)
    {
        // w = 0 yields x0 and w = 1 yields x1; for x0 = 0, x1 = 8, w = 0.25 the result is 2.
        return (1.0 - w) * x0 + w * x1;
    }

    public static float Linear(float x0, float x1, float w)
    {
        return (1.0f - w) * x0 + w * x1;
    }

    public static Vector3D GetArbitaryNormal(this Vector3D vector)
    {
        var absVec = new Vector3D(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));

        // Zeroes the smallest component and swaps the other two with one sign change, giving an
        // unnormalized perpendicular; for example, (1, 2, 3) gives (0, -3, 2).
        if (absVec.X < absVec.Y)
            return absVec.X < absVec.Z
                ? new Vector3D(0d, -vector.Z, vector.Y)
                : new Vector3D(-vector.Y, vector.X, 0d);
        return absVec.Y < absVec.Z
            ? new Vector3D(-vector.Z, 0d, vector.X)
            : new Vector3D(-vector.Y, vector.X, 0d);
    }

    /// <summary>
    ///     Calculates an orthogonal plane from a normal
    /// </summary>
    /// <param name="dirNormal">The direction normal.</param>
    /// <param name="dirU">The dir u.</param>
    /// <param name="dirV">The dir v.</param>
    /// <returns></returns>
    public static bool CalculatePlane(
        Vector3D dirNormal,
        out Vector3D dirU,
        out Vector3D dirV)
    {
        var n = CalculateDirV(dirNormal);
        var u = CalculateDirU(dirNormal);
        // v only tests validity: if a cross product collapses, both outputs are zeroed and false
        // is returned. For normal (0, 0, 1), dirV = (0, 1, 0) and dirU = (1, 0, 0).
        var v = Vector3D.CrossProduct(n, u);
        if (!IsVectorValid(v))
        {
            dirU = new Vector3D();
            dirV = new Vector3D();
            return false;
        }

        dirV = n;
        dirU = u;
        return true;
    }

    public static bool IsVectorValid(Vector3D vector)
    {
        if (double.IsNaN(vector.X)) return false;
        if (double.IsNaN(vector.Y)) return false;
        if (double.IsNaN(vector.Z)) return false;
        if (double.IsInfinity(vector.X)) return false;
        if (double.IsInfinity(vector.Y)) return false;
        if (double.IsInfinity(vector.Z)) return false;
        if (vector.Length <= double.Epsilon) return false;
        return true;
    }

    public static double ConvertPixelToMm(double pixelCount, double dpi)
    {
        // At 96 dpi, 96 pixels give 25.4 mm.
        return MmPerInch / dpi * pixelCount;
    }

    public static double DegreeToRadian(double angle)
    {
        return angle * Math.PI / 180.0;
    }

    public static double RadianToDegree(double angle)
    {
        return angle * 180.0 / Math.PI;
    }

    private static Vector3D CalculateDirU(Vector3D normal)
    {
        var dirU = Vector3D.CrossProduct(new Vector3D(0, 1, 0), normal);
        dirU.Normalize();
        return dirU;
    }

    private static Vector3D CalculateDirV(Vector3D normal)
    {
        var dirV = Vector3D.CrossProduct(normal, new Vector3D(1, 0, 0));
        dirV.Normalize();
        return dirV;
    }

    public static double CalculateAngleBetweenVectors(Vector3D vector1, Vector3D vector2, Vector3D reference = new())
    {
        // A zero reference, including the default, becomes +Z.
        if (reference == new Vector3D())
            reference.Z = 1;

        var vector1Length = vector1.Length;
        var vector2Length = vector2.Length;
        // Because AlmostEqual's tolerance scales with the larger value, only an exact zero length
        // passes.
        if (vector1Length.AlmostEqual(0) || vector2Length.AlmostEqual(0))
            return 0;
        var radial = Vector3D.DotProduct(vector1, vector2) / (vector1Length * vector2Length);
        var sign = Math.Sign(Vector3D.DotProduct(Vector3D.CrossProduct(vector1, vector2), reference));
        if (sign == 0) sign = 1;
        // Clamping keeps Acos from returning NaN when rounding pushes the cosine past ±1.
        if (radial > 1) radial = 1.0;
        else if (radial < -1) radial = -1.0;
        // With reference +Z, (1,0,0) to (0,1,0) gives 90; the reverse order gives sign -1 and (-90
        // + 360) % 360 = 270.
        return (sign * RadianToDegree(Math.Acos(radial)) + 360) % 360; //Wraps into 0..360
    }

    public static double? IsAngleInRange(double angleInDegrees, double rangeInDegrees, params double[] referenceAnglesInDegrees)
    {
        var halfRange = rangeInDegrees / 2;
        foreach (var referenceAngle in referenceAnglesInDegrees)
        {
            // For angle 350, reference 10, range 40: (350 - 10 + 540) % 360 - 180 = -20, within
            // 20, so 10 is returned. The first match wins, and no match gives null.
            var normalizedAngle = (((angleInDegrees - referenceAngle + 180 + 360) % 360) - 180);
            if (Math.Abs(normalizedAngle) <= halfRange)
                return referenceAngle;
        }

        return null;
    }
}
