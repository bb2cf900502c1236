/*
 * Defines an attached bool property, IsExpandable, that any DependencyObject can carry with a
 * default of true; the static Get and Set pair reads and writes it through GetValue and SetValue.
 */
using System.Windows;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser
{
    public class ExpanderAttachments
    {
        /// <summary>
        /// The private constructor allows only static use.
        /// </summary>
        private ExpanderAttachments()
        {
        }

        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.RegisterAttached(
            "IsExpandable", typeof (bool), typeof (ExpanderAttachments),
            new UIPropertyMetadata(true));

        public static bool GetIsExpandable(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsExpandableProperty);
        }

        public static void SetIsExpandable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsExpandableProperty, value);
        }
    }
}
