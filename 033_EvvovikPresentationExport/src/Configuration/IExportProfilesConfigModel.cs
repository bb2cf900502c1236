/*
 * Describes the model behind the export profile settings. It exposes the stored profile
 * configuration, the choice lists a profile editor offers (profile kinds, export formats and
 * several type lists), and a check for default profiles. It also has a handler slot that another
 * model fills with its own reload method, so that model can rebuild its profile choices.
 */
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Presentation.Export.Configuration
{
    public interface IExportProfilesConfigModel : INotifyPropertyChanged
    {
        IContent Content { get; set; }
        ExportProfilesConfiguration ExportProfilesConfigOptions { get; }
        ReloadProfileListEventHandler ReloadProfileListEventHandler { get; set; }

        IList<ProfileType> ProfileTypes { get; }
        IList<CodecFileFormat> ExportFormats { get; }
        IList<string> ReportTypes { get; }
        IList<string> AudioTypes { get; }
        IList<string> ScanTypes { get; }
        IList<string> VolumeTypes { get; }

        bool IsDefaultProfile(OutputProfile profile);

    }

    /// <summary>
    /// The type of ReloadProfileListEventHandler; EMailExportModel adds
    /// EMailExportConfigModel.LoadProfileList to it.
    /// </summary>
    public delegate void ReloadProfileListEventHandler();
}
