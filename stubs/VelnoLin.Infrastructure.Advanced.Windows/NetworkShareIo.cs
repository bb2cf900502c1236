// Stand-in for the network share file operations of VelnoLin.Infrastructure.Advanced (files on a share written under
// the impersonated service account), which need Windows logon: the files are written under the process's own account
// through ImpersonationManager's stand-in.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.Impersonation;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Infrastructure.Advanced.ShareManagement
{
    public class NetworkShareIoOperations
    {
        private readonly ILogger _logger;
        private readonly UserCredentials _credentials;
        private readonly bool _impersonate;

        public NetworkShareIoOperations(ILogger logger, UserCredentials credentials, bool impersonate)
        {
            _logger = logger;
            _credentials = credentials;
            _impersonate = impersonate;
        }

        /// <summary>Creates the file (and its folder) empty, replacing an existing one.</summary>
        public void CreateFile(LocationName location)
        {
            Run(() =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(location.FullName));
                File.WriteAllText(location.FullName, string.Empty);
                return true;
            });
            _logger?.Info($"File '{location}' created.");
        }

        public void WriteAllLinesToFile(string fileFullName, IEnumerable<string> lines, Encoding encoding)
        {
            Run(() =>
            {
                File.WriteAllLines(fileFullName, lines, encoding);
                return true;
            });
        }

        private void Run(System.Func<bool> action)
        {
            if (_impersonate && _credentials != null)
            {
                ImpersonationManager.RunImpersonatedAsync(_credentials, action, LogonType.NewCredentials, LogonProvider.WinNT50, CancellationToken.None).GetAwaiter().GetResult();
            }
            else
            {
                action();
            }
        }
    }
}
