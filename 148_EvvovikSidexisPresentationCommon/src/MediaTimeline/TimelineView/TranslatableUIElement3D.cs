using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView
{
    /// <summary>
    /// A 3D element of the timeline scene that is placed by a translation: moving it means changing
    /// the offsets of <see cref="TranslateTransformation"/>.
    /// </summary>
    public class TranslatableUIElement3D : UIElement3D
    {
        public TranslatableUIElement3D()
        {
            TranslateTransformation = new TranslateTransform3D();
            Transform = TranslateTransformation;
        }

        /// <summary>
        /// The translation that places this element in the scene.
        /// </summary>
        public TranslateTransform3D TranslateTransformation { get; }
    }
}
