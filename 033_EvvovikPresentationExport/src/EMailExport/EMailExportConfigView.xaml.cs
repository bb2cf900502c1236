/*
 * Code-behind for the e-mail export settings page: the view model is kept as the control's
 * DataContext, so the XAML bindings resolve against it, and the getter returns null whenever the
 * DataContext holds something else.
 */
using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    /// <summary>
    /// Interaction logic for EMailExportConfigView.xaml
    /// </summary>
    public partial class EMailExportConfigView : UserControl, IEMailExportConfigView
    {
        public EMailExportConfigView()
        {
            InitializeComponent();
        }

        #region IEMailExportConfigView Members

        public IEMailExportConfigViewModel ViewModel
        {
            get { return DataContext as IEMailExportConfigViewModel; }
            set
            { 
                // A null view model is asserted against before it can replace the bindings'
                // source.
                Assertion.NotNull(value, () => value);
                DataContext = value; 
            }
        }

        #endregion
    }
}
