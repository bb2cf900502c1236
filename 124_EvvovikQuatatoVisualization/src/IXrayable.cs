/*
 * Hit-testable object with an adjustable radius that performs an x-ray at a screen point.
 */
using System.Windows;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    public interface IXrayable : IHitTestPoint2D
    {
        double Radius { get; set; }

        void DoXray(
            Point point);
    }
}
