/*
 * Code-behind whose ViewModel reads and writes DataContext, returning null when the DataContext is
 * not an IPrintMediaViewModel.
 */
using System.Windows.Controls;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting
{
    public partial class PrintMediaView : UserControl, IPrintMediaView
    {
        public PrintMediaView()
        {
            InitializeComponent();
        }

        public IPrintMediaViewModel ViewModel
        {
            get { return DataContext as IPrintMediaViewModel; }
            set { DataContext = value; }
        }
    }
}
