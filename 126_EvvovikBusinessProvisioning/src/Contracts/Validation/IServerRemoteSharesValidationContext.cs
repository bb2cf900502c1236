/*
 * Inputs for validating remote shares on the server: the shares to check, a timeout in
 * milliseconds, and the credentials to impersonate while checking.
 */
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core.Credentials;

namespace Evvovik.Business.Provisioning.Contracts.Validation
{
    public interface IServerRemoteSharesValidationContext
    {
        IEnumerable<ShareValidationInfo> InvolvedRemoteShares { get; }

        int RemoteShareCheckTimeOutInMs { get; }

        UserCredentials ImpersonationCredentials { get; }
    }
}
