/*
 * WPF code-behind for the printer selection widget; its ViewModel property reads and writes the
 * DataContext, so assigning it binds the view.
 */
using System.Windows;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Reporting.Widgets
{
    /// <summary>
    /// Interaktionslogik für PrinterSelectionWidgetView.xaml
    /// </summary>
    public partial class PrinterSelectionWidgetView : IWidgetView
    {
        public PrinterSelectionWidgetView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The getter casts the DataContext, so a context that is not an IWidgetViewModel throws.
        /// </summary>
        public IWidgetViewModel ViewModel { get { return (IWidgetViewModel)DataContext; } set { DataContext = value; } }
    }
}
