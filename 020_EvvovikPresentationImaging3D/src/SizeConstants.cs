/*
 * Shared numeric constants for a comparison tolerance, the inspector width and title font size.
 */
namespace Evvovik.Presentation.Imaging3D
{

    public class SizeConstants
    {

        public const double Epsilon = 0.01;
        public const double InspectorWindowWidth = 200;
        public const double TitleFontSize = 14.0;

    }
}
