/*
 * A WPF user control whose header text, confirm-button text and confirm-button icon brush are
 * dependency properties, so XAML can bind or style them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evvovik.ExportModule.ExportItemChooser
{
    public partial class ExportItemChooserView : UserControl
    {
        /// <summary>
        /// Registered with an empty-string default, so the getter's ToString call has a value when
        /// nothing was assigned.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register("HeaderText", typeof(string), typeof(ExportItemChooserView),
                (new FrameworkPropertyMetadata(string.Empty)));

        public static readonly DependencyProperty ConfirmButtonTextProperty =
            DependencyProperty.Register("ConfirmButtonText", typeof(string), typeof(ExportItemChooserView),
                (new FrameworkPropertyMetadata(string.Empty)));

        /// <summary>
        /// Registered without metadata, so the default is null and the getter's as-cast yields null
        /// until a brush is set.
        /// </summary>
        public static readonly DependencyProperty ConfirmButtonIconProperty =
            DependencyProperty.Register("ConfirmButtonIcon", typeof(Brush), typeof(ExportItemChooserView));

        public string HeaderText
        {
            // Bindings and styles set the dependency property directly, skipping these wrappers,
            // so logic added here would not run for them.
            get { return GetValue(HeaderTextProperty).ToString(); }
            set { SetValue(HeaderTextProperty, value); }
        }  
        
        public string ConfirmButtonText
        {
            get { return GetValue(ConfirmButtonTextProperty).ToString(); }
            set { SetValue(ConfirmButtonTextProperty, value); }
        }  
        
        public Brush ConfirmButtonIcon
        {
            get { return GetValue(ConfirmButtonIconProperty) as Brush; }
            set { SetValue(ConfirmButtonIconProperty, value); }
        }

        public ExportItemChooserView()
        {
            // Loads the XAML markup and builds the child elements.
            InitializeComponent();
        }
    }
}
