/*
 * Shows a DataTemplate over an adorned element by hosting one ContentControl as the adorner's only
 * visual child. The control's Content is the adorned element's DataContext, and arrangement
 * stretches it over the full adorner size. Call SetAdorningElement before layout arranges the
 * adorner, because ArrangeOverride uses the control that call creates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evvovik.Presentation.MediaDisplay.Base
{
    public class ElementAdorner : Adorner
    {
        static ElementAdorner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ElementAdorner), new FrameworkPropertyMetadata(typeof(ElementAdorner)));
        }

        public ElementAdorner(FrameworkElement adornedElement)
            : base(adornedElement)
        {
            // The VisualCollection is owned by this adorner, so each element added to it is
            // parented here and reported through VisualChildrenCount and GetVisualChild.
            this.visualChildren = new VisualCollection(this);
        }

        protected override int VisualChildrenCount
        {
            get { return this.visualChildren.Count; }
        }

        public void SetAdorningElement(DataTemplate template)
        {
            // A fresh ContentControl is created on each call, and the field keeps only the newest
            // one for ArrangeOverride.
            this._contentControl = new ContentControl();
            this._contentControl.ContentTemplate = template;
            // The template binds against the adorned element's DataContext, taken once at this
            // call.
            this._contentControl.Content = ((FrameworkElement)AdornedElement).DataContext;
            this.visualChildren.Add(this._contentControl);

        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The hosted control gets the whole final size at origin (0,0), so it covers the
            // adorned element's area.
            this._contentControl.Arrange(new Rect(finalSize));

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.visualChildren[index];
        }

        private void EnforceSize(FrameworkElement adornedElement)
        {
            if (this._contentControl.Width.Equals(Double.NaN))
            {
                this._contentControl.Width = adornedElement.DesiredSize.Width;
            }
            if (this._contentControl.Height.Equals(Double.NaN))
            {
                this._contentControl.Height = adornedElement.DesiredSize.Height;
            }
            var parent = adornedElement.Parent as FrameworkElement;
            if (parent == null)
                return;

            this._contentControl.MaxHeight = parent.ActualHeight;
            this._contentControl.MaxWidth = parent.ActualWidth;
        }

        private System.Windows.Media.VisualCollection visualChildren;
        private System.Windows.Controls.ContentControl _contentControl;

    }
}
