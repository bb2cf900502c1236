/*
 * Station-specific e-mail export settings: a Mapi flag, the mail server, the port kept as text,
 * user name and password, and the output profile that EMailExportConfigModel resolves as the
 * default.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Presentation.Export.Configuration;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportConfiguration : IVersionableSidexisConfiguration
    {
        public bool Mapi { get; set; }

        public string Server { get; set; }

        public string Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public OutputProfile DefaultOutputProfile { get; set; }

        public string TypeIdentifier { get { return "EMailExportConfiguration"; } }
        public bool IsRelevantForNotification { get { return false; } }
    }
}
