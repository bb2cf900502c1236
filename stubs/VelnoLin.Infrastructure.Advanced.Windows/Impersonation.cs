// Stand-in for the impersonation of VelnoLin.Infrastructure.Advanced (LogonUser and WindowsIdentity.Impersonate),
// which needs Windows: the work runs under the account of this process; the credentials are only checked for a
// user name.
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Infrastructure.Advanced.Impersonation
{
    public enum LogonType
    {
        Interactive = 2,
        Network = 3,
        Batch = 4,
        Service = 5,
        NewCredentials = 9
    }

    public enum LogonProvider
    {
        Default = 0,
        WinNT50 = 3
    }

    public static class ImpersonationManager
    {
        public static Task<TResult> RunImpersonatedAsync<TResult>(UserCredentials credentials, Func<TResult> func, LogonType logonType,
            LogonProvider logonProvider, CancellationToken cancellationToken)
        {
            if (credentials == null) throw new ArgumentNullException(nameof(credentials));
            if (func == null) throw new ArgumentNullException(nameof(func));
            if (string.IsNullOrWhiteSpace(credentials.UserName)) throw new ArgumentException("The credentials name no user.", nameof(credentials));

            return Task.Run(func, cancellationToken);
        }
    }
}
