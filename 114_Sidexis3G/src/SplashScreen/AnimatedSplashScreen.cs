using System;
using System.Drawing;
using System.Windows.Forms;
using Sidexis3G.SplashScreen;
using VelnoLin.Tools;

namespace Sidexis3G
{
    /// <summary>
    /// The splash screen shown while the application starts (see <see cref="SplashscreenHelper"/>): a borderless,
    /// centered window with the product title and version above the divider bar, and a running progress bar below
    /// it, as long as nothing is known about the progress. It closes when its message loop ends.
    /// </summary>
    public class AnimatedSplashScreen : Form
    {
        private static readonly Color BackgroundColor = Color.FromArgb(35, 35, 35);
        private static readonly Color TextColor = Color.FromArgb(220, 220, 220);

        public AnimatedSplashScreen()
        {
            SuspendLayout();

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = BackgroundColor;
            ClientSize = new Size(574, 400);
            Text = $"{ApplicationInfo.Title}";

            var titleLabel = new Label
            {
                Text = $"{ApplicationInfo.Title}",
                ForeColor = TextColor,
                Font = new Font(FontFamily.GenericSansSerif, 24f, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleCenter,
                Bounds = new Rectangle(0, 120, 574, 60)
            };
            var versionLabel = new Label
            {
                Text = $"{ApplicationInfo.Version}",
                ForeColor = TextColor,
                TextAlign = ContentAlignment.MiddleCenter,
                Bounds = new Rectangle(0, 180, 574, 24)
            };
            var divider = new DividerControl
            {
                Bounds = new Rectangle(0, 230, 574, 4)
            };
            var statusLabel = new Label
            {
                Text = Properties.Resources.SplashScreen_Loading,
                ForeColor = TextColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Bounds = new Rectangle(40, 330, 494, 20)
            };
            var progressBar = new ProgressBar
            {
                Style = ProgressBarStyle.Marquee,
                MarqueeAnimationSpeed = 30,
                Bounds = new Rectangle(40, 352, 494, 12)
            };

            Controls.Add(titleLabel);
            Controls.Add(versionLabel);
            Controls.Add(divider);
            Controls.Add(statusLabel);
            Controls.Add(progressBar);

            ResumeLayout(false);
        }
    }
}
