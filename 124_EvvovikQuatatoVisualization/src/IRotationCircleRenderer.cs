/*
 * Contract for a rendered rotation circle with arrows. It reports bounding boxes as minimum and
 * maximum corner pairs, for both arrows together and for each arrow alone. It also gives the right
 * arrow's pointing direction, the arrows' current transformation and a projection matrix, and it
 * toggles highlighting on both arrows or on either one.
 */
using System.Windows.Media.Media3D;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    public interface IRotationCircleRenderer
    {
        Point3D GetArrowsBBMinimum();

        Point3D GetArrowsBBMaximum();

        Point3D GetLeftArrowBBMinimum();

        Point3D GetLeftArrowBBMaximum();

        Point3D GetRightArrowBBMinimum();

        Point3D GetRightArrowBBMaximum();

        Vector3D GetRightArrowPointingDirection();

        Matrix3D GetCurrentArrowsTransformation();

        void HighlightArrows(
            bool highlight);

        void HighlightLeftArrow(
            bool highlight);

        void HighlightRightArrow(
            bool highlight);

        Matrix3D GetProjectionMatrix();
    }
}
