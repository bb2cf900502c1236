/*
 * Code-behind whose constructor only loads the XAML-defined content through InitializeComponent.
 */
using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class ImagePresenterMirrorControl
    {
        public ImagePresenterMirrorControl()
        {
            InitializeComponent();
        }
    }
}
