/*
 * WPF user control that keeps the tools-area view model passed to its constructor and exposes it
 * through a settable ViewModel property; Dispose does no work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls;

namespace Evvovik.ToolsArea.Client
{
    /// <summary>
    /// Interaction logic for ToolsAreaView.xaml
    /// </summary>
    public partial class ToolsAreaView : UserControl, IDisposable
    {
        private ToolsAreaViewModel _viewModel;

        public ToolsAreaView(ToolsAreaViewModel viewModel)
        {
            // Set before InitializeComponent, so ViewModel already holds a value while the markup
            // loads.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public ToolsAreaViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
            }
        }

        public void Dispose()
        {
        }
    }
}
