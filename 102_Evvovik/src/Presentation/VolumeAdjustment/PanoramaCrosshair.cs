/*
 * A ScrollBar subtype that looks up its default style under its own type key rather than
 * ScrollBar's.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Evvovik.Presentation.VolumeAdjustment
{
    public class PanoramaCrosshair : ScrollBar
    {
        static PanoramaCrosshair()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PanoramaCrosshair),
                new FrameworkPropertyMetadata(typeof(PanoramaCrosshair)));
        }
    }
}
