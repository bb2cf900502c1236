using System.Windows;
using Evvovik.MediaDisplay.Base;

namespace Evvovik.MediaDisplay.FrameScale
{
    /// <summary>
    /// Adorner for drawing a scale beside the adorned element.
    /// </summary>
    public class FrameScaleAdorner : ElementAdorner
    {
        /// <summary>
        /// Creates a new instance of the <see cref="FrameScaleAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">The framework element to be adorned.</param>
        public FrameScaleAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            // TryFindResource searches up from the adorned element to the application resources.
            // If no DataTemplate is found under this key, null is passed on.
            SetAdorningElement(adornedElement.TryFindResource("Sidexis_FrameScaleTemplate") as DataTemplate);
        }
    }
}
