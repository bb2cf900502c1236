/*
 * Code-behind for the progress view that holds its view model.
 */
using System.Windows;

namespace Evvovik.Api.Planning.Progress
{
    public partial class LoadNorvalinProgressView
    {
        private LoadNorvalinProgressViewModel _vm;

        public LoadNorvalinProgressView()
        {
            InitializeComponent();
        }

        public LoadNorvalinProgressViewModel ViewModel
        {
            get { return _vm; }
            // Setting the view model also makes it the DataContext, so XAML bindings read from it.
            set { DataContext = _vm = value; }
        }
    }
}
