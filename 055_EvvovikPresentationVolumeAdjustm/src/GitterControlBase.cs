/*
 * Shifts the Brush's 40-unit tile viewport on every resize so the grid pattern stays centred in
 * the control.
 */
namespace Evvovik.Presentation.VolumeAdjustment
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class GitterControl : UserControl
    {
        public GitterControl()
        {
            InitializeComponent();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // An odd count of whole cells adds one cell to the leftover, so the margins split
            // evenly. Width 130 gives 3 cells, leftover 10+40=50, offset 25, leaving 25 each side.
            var widthByDivider = sizeInfo.NewSize.Width / 40;
            var fractionOfDivider = (int)widthByDivider % 2 > 0;

            var restWidthX = sizeInfo.NewSize.Width % 40;
            if (fractionOfDivider)
            {
                restWidthX += 40;
            }

            var heightByDivider = sizeInfo.NewSize.Height / 40;
            var fractionOfDividerY = (int)heightByDivider % 2 > 0;

            var restWidthY = sizeInfo.NewSize.Height % 40;
            if (fractionOfDividerY)
            {
                restWidthY += 40;
            }

            Brush.Viewport = new Rect(restWidthX / 2, restWidthY / 2, 40, 40);
        }
    }
}
