/*
 * A user control for the printer settings widget that exposes its DataContext as the widget view
 * model.
 */
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
  public partial class PrinterSettingsWidgetView : UserControl, IWidgetView
  {
    public PrinterSettingsWidgetView()
    {
      InitializeComponent();
    }

    #region IWidgetView Members

    public IWidgetViewModel ViewModel
    {
      // Casts DataContext, so it throws if DataContext holds something that is not an
      // IWidgetViewModel.
      get { return (IWidgetViewModel) DataContext; }
      set { DataContext = value; }
    }

    #endregion
  }
}
