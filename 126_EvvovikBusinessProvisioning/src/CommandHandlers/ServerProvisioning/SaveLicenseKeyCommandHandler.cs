/*
 * Writes the command's license key into a small XML file under the configuration root while
 * impersonating the command's credentials. HandleAsync wraps PersistLicenseKey in a Func<bool> and
 * runs it through ImpersonationManager.RunImpersonatedAsync with an interactive logon. The file is
 * therefore created with that account's rights. The bool result is discarded, so failure reaches
 * the caller only as an exception.
 */
using System;
using System.Configuration.Provider;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.Impersonation;
using VelnoLin.Infrastructure.Core.Exceptions;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class SaveLicenseKeyCommandHandler : IAsyncCommandHandler<SaveLicenseKeyCommand>
    {
        private readonly ILogger _logger;

        public SaveLicenseKeyCommandHandler([InjectLogger(LoggerType.Console)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task HandleAsync(SaveLicenseKeyCommand command, CancellationToken cancellationToken)
        {
            // The lambda always returns true. Errors in PersistLicenseKey escape as exceptions
            // rather than as a false result.
            Func<bool> func = () =>
            {
                PersistLicenseKey(command.ConfigurationRoot, command.LicenseKey);

                return true;
            };

            await ImpersonationManager.RunImpersonatedAsync(
                    command.ImpersonationUserCredentials,
                    func,
                    LogonType.Interactive,
                    LogonProvider.Default,
                    cancellationToken)
                .ConfigureAwait(false);
        }

        private void PersistLicenseKey(string configurationRootPath, string licenseKey)
        {
            // A null, empty or whitespace key throws ProviderException before the file is touched,
            // so any existing file stays as it was. This throw sits outside the try, so it is not
            // wrapped in ProvisioningException.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new ProviderException("No registration number was given.");
            }

            try
            {
                // The file name is fixed, so each save overwrites the file at the same path. For
                // example, root X gives X\RegistrationInfo.xml.
                string licenseFilePath = Path.Combine(configurationRootPath, "RegistrationInfo.xml");
                // OmitXmlDeclaration drops the XML declaration even though WriteStartDocument is
                // called, and CheckCharacters false turns off the writer's character validity
                // checks. The using block flushes and closes the file before the debug log line
                // runs.
                using (XmlWriter writer = XmlWriter.Create(licenseFilePath, new XmlWriterSettings { OmitXmlDeclaration = true, CheckCharacters = false, Encoding = Encoding.UTF8 }))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("RegistrationInfo");
                    // The output is a root RegistrationInfo element holding a single
                    // RegistrationNumber element, whose text is the key escaped by WriteString.
                    writer.WriteStartElement("RegistrationNumber");
                    writer.WriteString(licenseKey);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                _logger.Debug("Saved registration info to " + licenseFilePath);
            }
            catch (Exception exception)
            {
                // Any I/O, access or XML error is rethrown as ProvisioningException with the
                // original kept as the inner exception.
                throw new ProvisioningException("Could not save license key.", exception);
            }
        }
    }
}
