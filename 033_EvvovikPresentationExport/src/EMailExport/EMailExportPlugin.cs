/*
 * Adapts the e-mail export model to the shell's export plugin contract. Display texts come from
 * resources and the icon from a fixed pack URI. The tooltip is the no-client message only when no
 * Outlook profile is detected; otherwise it is null. IsEnabled is computed on each read and needs
 * both the workflow's permission and at least one exportable image view, so Refresh only raises
 * its change to make bindings query it again.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Export;
using IExportPlugin = VelnoLin.Shell.Contracts.Export.IExportPlugin;
using VelnoLin.Tools.Types;
using Properties = Evvovik.Export.Resources.Properties.Resources;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportPlugin : NotifyPropertyChangedBase , IExportPlugin
    {
        private readonly IEMailExportModel _emailExportModel;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;

        public EMailExportPlugin(IEMailExportModel emailExportModel, IExportableImageViewProvider exportableImageViewProvider)
        {
            _exportableImageViewProvider = exportableImageViewProvider;
            _emailExportModel = emailExportModel;
        }

        public string Name
        {
            get
            {
                return Properties.EMailExportName;
            }
        }

        public string Heading
        {
            get
            {
                return Properties.EMailExportHeading;
            }
        }

        public string Description
        {
            get
            {
                return Properties.EMailExportDescription;
            }
        }

        public Uri ExportIcon
        {
            get
            {
                return new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconEmail.png");
            }
        }

        public string ToolTip
        {
            get
            {
                return !_emailExportModel.IsOutlookInstalled() ? Properties.NoMapiClientFound : null;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // An empty ExportableImageViewInfo disables the plugin even when the workflow
                // would allow the export.
                return _emailExportModel.CanExport() && _exportableImageViewProvider.ExportableImageViewInfo.Any();
            }
        }

        public void ShowExport()
        {
            // Each call resets Anonymize to the default profile's value and creates and registers
            // new views.
            _emailExportModel.ShowExport();
        }

        public void Refresh()
        {
            RaisePropertyChanged(() => IsEnabled);
        }

        public void CancelExport()
        {
            // false ends the interaction without navigating back, unlike the view's cancel button.
            _emailExportModel.CancelExport( false );
        }
    }
}
