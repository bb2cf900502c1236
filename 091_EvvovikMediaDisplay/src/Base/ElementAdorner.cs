using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evvovik.MediaDisplay.Base
{
    /// <summary>
    /// The base class for adorner that handle UI-related logic of elements
    /// between the two media frame and a template
    /// </summary>
    public class ElementAdorner : Adorner
    {
        static ElementAdorner()
        {
            // The default style key is tied to ElementAdorner itself, so a subclass uses this same
            // theme style unless it overrides the key again.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ElementAdorner), new FrameworkPropertyMetadata(typeof(ElementAdorner)));
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ElementAdorner"/>
        /// </summary>
        /// <param name="adornedElement">The element being adorned</param>
        public ElementAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            visualChildren = new VisualCollection(this);
        }

        /// <summary>
        /// Constructs the internally used <see cref="ContentControl"/> which is typically
        /// used for the main element of the media frame, using the given template
        /// </summary>
        /// <param name="template">Template that defines how to show the element</param>
        public void SetAdorningElement(DataTemplate template)
        {
            // Every call adds one more ContentControl to the visual children, but only the newest
            // one is kept in _contentControl and arranged; a second call leaves the earlier
            // control in the tree without being arranged.
            _contentControl = new ContentControl
            {
                ContentTemplate = template,
                Content = ((FrameworkElement)AdornedElement).DataContext
            };
            visualChildren.Add(_contentControl);
        }

        /// <summary>
        /// Overriden <see cref="FrameworkElement.ArrangeOverride(Size)"/>
        /// </summary>
        /// <param name="finalSize"><see cref="FrameworkElement.ArrangeOverride(Size)"/></param>
        /// <returns><see cref="FrameworkElement.ArrangeOverride(Size)"/></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // This throws if SetAdorningElement was never called, because _contentControl is still
            // null. The template content fills the whole area given to the adorner.
            _contentControl.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// Gets the element on the given <paramref name="index"/> from the visual collection
        /// </summary>
        /// <param name="index">Zero based index of the requested element</param>
        /// <returns>The <see cref="Visual"/> at the given index</returns>
        protected override Visual GetVisualChild(int index) => visualChildren[index];

        /// <summary>
        /// Gets the amount of visual children
        /// </summary>
        protected override int VisualChildrenCount => visualChildren.Count;

        private void EnforceSize(FrameworkElement adornedElement)
        {
            // An unset Width or Height reads as NaN, so only sizes that were not set explicitly
            // take the adorned element's desired size.
            if (_contentControl.Width.Equals(double.NaN))
                _contentControl.Width = adornedElement.DesiredSize.Width;
            if (_contentControl.Height.Equals(double.NaN))
                _contentControl.Height = adornedElement.DesiredSize.Height;

            if (adornedElement.Parent is FrameworkElement parent)
            {
                // The control is limited to the size of the adorned element's parent, and this
                // limit applies only when that parent is a FrameworkElement.
                _contentControl.MaxHeight = parent.ActualHeight;
                _contentControl.MaxWidth = parent.ActualWidth;
            }
        }

        private VisualCollection visualChildren;
        private ContentControl _contentControl;
    }
}
