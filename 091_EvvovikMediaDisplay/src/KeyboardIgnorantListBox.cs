/*
 * A list box that ignores keystrokes: both key overrides are empty, text search is off, and it
 * builds items as ListBoxItemEx containers.
 */
namespace Evvovik.MediaDisplay
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class KeyboardIgnorantListBox : ListBox
    {
        static KeyboardIgnorantListBox()
        {
            // Style lookup uses this type's key, not ListBox's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyboardIgnorantListBox), new FrameworkPropertyMetadata(typeof(KeyboardIgnorantListBox)));
        }

        public KeyboardIgnorantListBox()
        {
            this.IsTextSearchEnabled = false;
        }

        /// <summary>
        /// The empty overrides skip the base ListBox's key navigation and selection.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItemEx();
        }
    }
}
