namespace Evvovik.Presentation.VolumeAdjustment
{
    using System.Windows;
    using System.Windows.Controls.Primitives;

    /// <summary>
    ///     A implementation of a scrollbar used on panorama crosshair.
    /// </summary>
    public class PanoramaCrosshair : ScrollBar
    {
        /// <summary>
        ///     Initializes static members of the <see cref="PanoramaCrosshair" /> class.
        /// </summary>
        static PanoramaCrosshair()
        {
            // Makes the control look up its own theme style instead of the plain ScrollBar
            // template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PanoramaCrosshair),
                new FrameworkPropertyMetadata(typeof(PanoramaCrosshair)));
        }
    }
}
