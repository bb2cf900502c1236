/*
 * Code-behind for the import view that builds the XAML-defined control and binds it to the
 * supplied view model.
 */
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// Interaction logic for ImportView.xaml
    /// </summary>
    public partial class ImportView : UserControl
    {
        internal ImportView(ImportViewModel viewModel)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so XAML bindings without an explicit source
            // resolve against this view model.
            DataContext = viewModel;
        }
    }
}
