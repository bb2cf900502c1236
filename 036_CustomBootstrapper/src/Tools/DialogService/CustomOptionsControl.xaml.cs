/*
 * Adds to the options control a dependency property that holds a content control, so extra content
 * can be set, bound or styled through WPF's property system.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;

namespace CustomBootstrapper.Tools.DialogService
{
    public class CustomOptionsControl : OptionsControl
    {
        public ContentControl Content
        {
            get => (ContentControl) GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// Registered under the name Content with no metadata, so the value starts as null until it
        /// is set.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(ContentControl), typeof(CustomOptionsControl));
    }
}
