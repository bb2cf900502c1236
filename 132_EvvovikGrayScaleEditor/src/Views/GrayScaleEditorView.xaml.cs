using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvovik.GrayScaleEditor.ViewModels;

namespace Evvovik.GrayScaleEditor.Views
{
    /// <summary>
    /// Interaction logic for GrayScaleEditorView.xaml
    /// </summary>
    internal sealed partial class GrayScaleEditorView
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GrayScaleEditorView"/> class.
        /// </summary>
        /// <param name="grayScaleEditorViewModel">The gray scale editor view model.</param>
        public GrayScaleEditorView(GrayScaleEditorViewModel grayScaleEditorViewModel)
        {
            // The view model is assigned before InitializeComponent so bindings created while the
            // XAML loads resolve against it at once.
            ViewModel = grayScaleEditorViewModel;

            InitializeComponent();

            // Double clicks are marked handled in the preview (tunneling) phase, so no child
            // control or enclosing element receives a double click raised inside this view.
            PreviewMouseDoubleClick += delegate(object sender, MouseButtonEventArgs args) { args.Handled = true; };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ViewModel.
        /// </summary>
        /// <value>
        /// The ViewModel.
        /// </value>
        public GrayScaleEditorViewModel ViewModel
        {
            // The cast throws if the DataContext is replaced by an object of another type; it
            // returns null while no DataContext is set.
            get { return (GrayScaleEditorViewModel)DataContext; }
            set { DataContext = value; }
        }

        #endregion
    }
}
