#pragma warning disable 1591

namespace Evvovik.Reporting.Widgets
{
    using System.Windows.Controls;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Shell.Widgets.Contracts;

    /// <summary>
    /// Interaction logic for PrinterSettingsWidgetView.xaml
    /// </summary>
    public partial class PrinterSettingsWidgetView : UserControl, IWidgetView, IView<IWidgetViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterSettingsWidgetView"/> class.
        /// </summary>
        public PrinterSettingsWidgetView()
        {
            this.InitializeComponent();
        }

        public IWidgetViewModel ViewModel
        {
            get
            {
                // The cast throws if the DataContext holds something other than an
                // IWidgetViewModel, and yields null when no view model has been set.
                return (IWidgetViewModel)this.DataContext;
            }

            set
            {
                // Setting the view model replaces the DataContext, so all bindings in the XAML
                // re-evaluate against it.
                this.DataContext = value;
            }
        }
    }
}
#pragma warning restore 1591
