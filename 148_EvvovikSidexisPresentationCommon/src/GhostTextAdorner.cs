/*
 * Shows half-transparent placeholder content over a TextBox inside its adorner layer. The
 * constructor builds a single ContentPresenter, moves it to where typed text starts and ties the
 * adorner's visibility to the TextBox. Measure and arrange then size that presenter to the
 * TextBox's rendered area. The adorned element must be a TextBox, because the constructor already
 * casts it when it computes the margin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common
{
    public class GhostTextAdorner : Adorner
    {
        private readonly ContentPresenter _contentPresenter;

        public GhostTextAdorner(UIElement adornedElement, object ghostText)
            : base(adornedElement)
        {
            // Turning off hit testing lets clicks pass through to the TextBox underneath, so the
            // user can still focus it and type.
            IsHitTestVisible = false;

            _contentPresenter = new ContentPresenter
                                    {
                                        Content = ghostText
                                    };

            _contentPresenter.Opacity = 0.5;

            AddVisualChild(_contentPresenter);

            // Margin plus padding on each side sets where the text begins; for example, a left
            // margin of 2 and a left padding of 3 indent the ghost text by 5.
            _contentPresenter.Margin = new Thickness(
                this.TextBox.Margin.Left + this.TextBox.Padding.Left,
                this.TextBox.Margin.Top + this.TextBox.Padding.Top,
                0,
                0);

            // Follows the TextBox's IsVisible, so the ghost text is hidden along with the box.
            Binding bindingVisibility = new Binding("IsVisible");
            bindingVisibility.Source = adornedElement;
            bindingVisibility.Converter = new BooleanToVisibilityConverter();
            SetBinding(VisibilityProperty, bindingVisibility);
        }

        /// <summary>
        /// This must agree with GetVisualChild, which returns the single presenter whatever index
        /// it is given.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        private TextBox TextBox
        {
            get
            {
                return (TextBox)AdornedElement;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The presenter fills the whole area, and its margin provides the inset.
            _contentPresenter.Arrange(new Rect(finalSize));

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _contentPresenter;
        }

        /// <summary>
        /// Uses the TextBox's current rendered size rather than the constraint, so the adorner
        /// always covers the box exactly.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _contentPresenter.Measure(this.TextBox.RenderSize);

            return this.TextBox.RenderSize;
        }
    }
}
