/*
 * Code-behind of the printer selection user control, whose ViewModel property is simply its
 * DataContext.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
    /// <summary>
    /// Interaction logic for PrinterSelectionWidgetView.xaml
    /// </summary>
    public partial class PrinterSelectionWidgetView : UserControl, IWidgetView
    {
        public PrinterSelectionWidgetView()
        {
            InitializeComponent();
        }

        public IWidgetViewModel ViewModel
        {
            // A DataContext that is not an IWidgetViewModel makes this getter throw
            // InvalidCastException, while a null DataContext is returned as null.
            get { return (IWidgetViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
