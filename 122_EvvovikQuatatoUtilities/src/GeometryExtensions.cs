/*
 * Extension helpers for WPF geometry types: they overwrite the translation of a 3D matrix, find
 * the axis-aligned bounding rectangle of 2D points, and list the eight corners of a 3D box. The
 * methods are independent and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities;

/// <summary>
///     This is the summary for the GeometryExtensions type
/// </summary>
public static class GeometryExtensions
{
    public static Matrix3D ChangeMatrixOffset(this Matrix3D matrix, Point3D offset)
    {
        // Matrix3D is a struct, so only the returned copy carries the new offset, and callers must
        // use it.
        matrix.OffsetX = offset.X;
        matrix.OffsetY = offset.Y;
        matrix.OffsetZ = offset.Z;
        return matrix;
    }

    public static Rect GetBoundingRect(this IEnumerable<Point> points)
    {
        var minX = double.MaxValue;
        var maxX = double.MinValue;
        var minY = double.MaxValue;
        var maxY = double.MinValue;

        // With no points the loop never runs, and the Rect is built from the unchanged
        // double.MaxValue and double.MinValue extremes.
        foreach (var point in points)
        {
            minX = Math.Min(point.X, minX);
            maxX = Math.Max(point.X, maxX);
            minY = Math.Min(point.Y, minY);
            maxY = Math.Max(point.Y, maxY);
        }

        return new Rect(new Point(minX, minY), new Point(maxX, maxY));
    }

    public static IList<Point3D> GetCornerPoints(this Rect3D box)
    {
        // Corner order: X varies fastest, then Y, then Z, so index bit 0 adds SizeX, bit 1 adds
        // SizeY and bit 2 adds SizeZ.
        return new[] {
            box.Location,
            box.Location + new Vector3D(box.SizeX, 0, 0),
            box.Location + new Vector3D(0, box.SizeY, 0),
            box.Location + new Vector3D(box.SizeX, box.SizeY, 0),
            box.Location + new Vector3D(0, 0, box.SizeZ),
            box.Location + new Vector3D(box.SizeX, 0, box.SizeZ),
            box.Location + new Vector3D(0, box.SizeY, box.SizeZ),
            box.Location + new Vector3D(box.SizeX, box.SizeY, box.SizeZ)
        };
    }
}
