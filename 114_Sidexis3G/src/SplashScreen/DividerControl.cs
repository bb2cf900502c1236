/*
 * Paints a horizontal bar that is lightest in the middle and darker toward both edges. The left
 * half fades from dark to light grey and the right half fades from light back to dark.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Sidexis3G.SplashScreen
{
    public class DividerControl : Control
    {
        /// <summary>
        /// Zeichnung des Controls, welcher die SplashBar bildet
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Color lightInvisibleColor = Color.FromArgb(59, 59, 59);
            Color darkInvisibleColor = Color.FromArgb(35, 35, 35);

            // Both brushes span only the left half's rectangle. The gradient brush's default
            // tiling repeats panelBrush's light-to-dark run across the right half.
            LinearGradientBrush leftBrush = new LinearGradientBrush(new Rectangle(0, 0, ClientRectangle.Width / 2, ClientRectangle.Height), darkInvisibleColor, lightInvisibleColor, 0.0F);
            try
            {
                LinearGradientBrush panelBrush = new LinearGradientBrush(new Rectangle(0, 0, ClientRectangle.Width / 2, ClientRectangle.Height), lightInvisibleColor, darkInvisibleColor, 0.0F);
                // The nested try/finally blocks dispose each GDI+ brush even when painting throws.
                try
                {
                    // The base method is not called, so these two fills form the whole background.
                    e.Graphics.FillRectangle(leftBrush, 0, 0, (ClientRectangle.Width / 2), ClientRectangle.Height);
                    e.Graphics.FillRectangle(panelBrush, (ClientRectangle.Width / 2), 0, ClientRectangle.Width / 2, ClientRectangle.Height);
                }
                finally
                {
                    if (panelBrush != null)
                        panelBrush.Dispose();
                }
            }
            finally
            {
                if (leftBrush != null)
                    leftBrush.Dispose();
            }           
        }
    }
}
