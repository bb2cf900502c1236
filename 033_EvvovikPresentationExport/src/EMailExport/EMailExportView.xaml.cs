/*
 * Code-behind for the e-mail export view: its view model becomes the DataContext after a non-null
 * assertion, and as IPreferredSettings it names the settings section to open for it.
 */
using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{    
    public partial class EMailExportView : UserControl, IEMailExportView, IPreferredSettings
    {
        public EMailExportView()
        {
            InitializeComponent();
        }

        #region IEMailExportView Members

        public IEMailExportViewModel ViewModel
        {
            get { return DataContext as IEMailExportViewModel; }
            set
            {
                Assertion.NotNull(value, () => value);
                DataContext = value;
            }
        }

        public string PreferredCategory()
        {
            // Same key under which the module creates the output settings section, so this view
            // leads to that section.
            return "UiWorkspaceSelect_Output";
        }

        #endregion
    }
}
