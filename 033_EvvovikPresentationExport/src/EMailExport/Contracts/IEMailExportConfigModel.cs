/*
 * Contract for the e-mail settings model: the mail settings, the profile list they take a default
 * from, and a call that re-resolves that default once the list changes.
 */
using System.ComponentModel;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Presentation.Export.Configuration;

namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    public interface IEMailExportConfigModel : INotifyPropertyChanged
    {
        IContent Content { get; set; }
        EMailExportConfiguration EMailExportConfigOptions { get; }
        ExportProfilesConfiguration ExportProfilesConfigOptions { get; }
        void LoadProfileList();
    }
}
