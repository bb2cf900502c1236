using System.Windows;
using VelnoLin.Presentation.Common.Spline;
using VelnoLin.Presentation.Printing.Contracts;
using Xunit;

namespace Presentation.Tests
{
    public class SplineAndPaperTests
    {
        [Fact]
        public void OpenSpline_PassesThroughThePoints_WithTangentsFromTheNeighbours()
        {
            var points = new[] { new Point(0, 0), new Point(3, 3), new Point(6, 0) };

            // Each segment holds two control points followed by its end point.
            var segments = CanonicalSplineGeometry.ComputeBezierSegments(points, 0.5, false);

            // An open spline of n points gives n - 1 segments; a closed one gives n.
            Assert.Equal(2, segments.Count);
            Assert.Equal(new Point(3, 3), segments[0][2]);
            Assert.Equal(new Point(6, 0), segments[1][2]);
            // First point is its own previous neighbour: tangent 0.5 * (3,3), a third of it.
            Assert.Equal(new Point(0.5, 0.5), segments[0][0]);
            // Middle point: tangent 0.5 * ((6,0) - (0,0)) = (3,0).
            Assert.Equal(new Point(2, 3), segments[0][1]);
            // The second segment starts at (3,3), plus a third of the tangent (3,0): (4,3).
            Assert.Equal(new Point(4, 3), segments[1][0]);
        }

        [Fact]
        public void ClosedSpline_WrapsAround_AndZeroTensionGivesStraightLines()
        {
            var points = new[] { new Point(0, 0), new Point(3, 0), new Point(3, 3) };

            var closed = CanonicalSplineGeometry.ComputeBezierSegments(points, 0, true);

            Assert.Equal(3, closed.Count);
            // The closing segment ends back at the first point.
            Assert.Equal(new Point(0, 0), closed[2][2]);
            // Without tension the control points sit on the ends: straight segments.
            Assert.Equal(new Point(0, 0), closed[0][0]);
            Assert.Equal(new Point(3, 0), closed[0][1]);
            // A single point gives no segments.
            Assert.Empty(CanonicalSplineGeometry.ComputeBezierSegments(new[] { new Point(1, 1) }, 0.5, false));
        }

        [Fact]
        public void PaperSize_IsEqualByNameAndSize_AndConvertsToItsSize()
        {
            var a4 = new PaperSize("A4", 793.7, 1122.5);

            Assert.Equal(new PaperSize("A4", 793.7, 1122.5), a4);
            // Swapped dimensions are not equal, so orientation counts.
            Assert.NotEqual(new PaperSize("A4", 1122.5, 793.7), a4);
            // Implicit conversion to Size.
            Size size = a4;
            Assert.Equal(new Size(793.7, 1122.5), size);
        }
    }
}
