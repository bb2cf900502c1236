using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// Lists the workspaces of an <see cref="OpenMediaViewModel"/> (its DataContext) by phase, as
    /// buttons that open the selected media there.
    /// </summary>
    public class PlainOpenMediaControl : Control
    {
        static PlainOpenMediaControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlainOpenMediaControl), new FrameworkPropertyMetadata(typeof(PlainOpenMediaControl)));
        }
    }
}
