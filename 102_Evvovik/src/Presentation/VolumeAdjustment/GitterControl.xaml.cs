/*
 * A user control whose tiled brush is realigned whenever its size changes, keeping the 40-unit
 * grid centred.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    ///     Interaction logic for GitterControl.xaml
    /// </summary>
    public partial class GitterControl : UserControl
    {
        public GitterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Invoked when the size of a user control changes
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            var xStep = sizeInfo.NewSize.Width % 40;
            var yStep = sizeInfo.NewSize.Height % 40;

            // The offset is half the leftover, plus 20 when the count of whole tiles is odd. For
            // example, width 130 leaves 10 over from three tiles, so the X offset is 20 + 5 = 25.
            double startX = 0, startY = 0;
            if ((int) (sizeInfo.NewSize.Width / 40) %2 > 0)
                startX = 20;
            if ((int) (sizeInfo.NewSize.Height / 40) % 2 > 0)
                startY = 20;

            Brush.Viewport = new Rect(startX+xStep/2, startY+yStep/2, 40, 40);
        }
    }
}
