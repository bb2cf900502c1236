using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Base type for video summery display
    /// </summary>
    /// <typeparam name="TDisplayInfo">Type uf visual information</typeparam>
    public abstract class SummaryDisplay<TDisplayInfo> : UserControl
    {
        // fields ---------------------------------------------------------------
        private readonly CircleEase _ease;

        /// <summary>
        /// Holds the latest info set through DisplayInfo; shown on Show and copied into the pinned
        /// slot by Fix.
        /// </summary>
        private TDisplayInfo _displayInfo;
        private TDisplayInfo _fixedDisplayInfo;
        /// <summary>
        /// Tracks whether a pinned summary exists, since a default TDisplayInfo cannot tell pinned
        /// from unpinned.
        /// </summary>
        private bool _hasFixedDisplayInfo;
        /// <summary>
        /// Set before each fade starts so a fade-out that finishes after a newer fade-in does not
        /// collapse the control.
        /// </summary>
        private bool _isVisible;

        // ctor -----------------------------------------------------------------
        protected SummaryDisplay()
        {
            _ease = new CircleEase { EasingMode = EasingMode.EaseInOut };
            _hasFixedDisplayInfo = false;
            _isVisible = false;
        }

        // properties -----------------------------------------------------------

        /// <summary>
        /// Gets or sets visual summary information
        /// </summary>
        public TDisplayInfo DisplayInfo
        {
            get { return _displayInfo; }
            set { _displayInfo = value; }
        }
        // [API (SummaryDisplay)] Display-methods (called by MediaManagerVisual)-------------------------------------

        /// <summary>
        /// Show the visual summary
        /// </summary>
        public void Show()
        {
            Display(_displayInfo);
            FadeIn();
        }

        /// <summary>
        /// Hide the visual summary. If there is a fixed display, it will be showed instead
        /// </summary>
        public void Hide()
        {
            // While pinned, hiding swaps back to the pinned info and stays visible instead of
            // fading out.
            if (_hasFixedDisplayInfo)
            {
                Display(_fixedDisplayInfo);
                return;
            }

            FadeOut();
        }

        /// <summary>
        /// Pin the current visual summary (it will always be shown )
        /// </summary>
        public void Fix()
        {
            // Pins a snapshot of the current info, so later changes to DisplayInfo do not change
            // what Hide falls back to.
            _fixedDisplayInfo = _displayInfo;
            _hasFixedDisplayInfo = true;
            Display(_fixedDisplayInfo);
            FadeIn();
        }

        /// <summary>
        /// Unpins the visual summary
        /// </summary>
        public void Release()
        {
            // Fades out even if a Show is still active; the unpinned summary disappears at once.
            _hasFixedDisplayInfo = false;
            FadeOut();
        }

        // non-API -----------------------------------------------------------

        /// <summary>
        /// Displays the visual summary
        /// </summary>
        /// <param name="info">Visual information to display</param>
        protected abstract void Display(TDisplayInfo info);

        // Fade operations ----------------------------------------------------------

        private void FadeIn()
        {
            _isVisible = true;
            Visibility = Visibility.Visible;
            // Animates from the current opacity, so an interrupted fade-out reverses smoothly over
            // 150 ms.
            var fadeIn = new DoubleAnimation { To = 1, Duration = new Duration(TimeSpan.FromMilliseconds(150)), EasingFunction = _ease };
            BeginAnimation(OpacityProperty, fadeIn);
        }

        private void FadeOut()
        {
            _isVisible = false;
            var fadeOut = new DoubleAnimation { To = 0, Duration = new Duration(TimeSpan.FromMilliseconds(150)), EasingFunction = _ease };
            // A new handler is added per fade; each runs once when its own animation completes.
            fadeOut.Completed += OnFadeOutCompleted;
            BeginAnimation(OpacityProperty, fadeOut);
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // A FadeIn started during the fade-out has set the flag again, so the control must
            // stay visible.
            if (_isVisible) return; 
            // Collapsing only after opacity reaches 0 keeps the fade visible and then frees layout
            // and hit testing.
            Visibility = Visibility.Collapsed;
        }
    }
}
