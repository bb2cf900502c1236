/*
 * Supplies the remote-share validator with the shares it must check, the per-share timeout and the
 * service account to impersonate, all read from the server provisioning model. Each property opens
 * its own read access to the model and releases it before returning, so values reflect the model
 * at the moment of the call rather than a snapshot. Shares on the local host are filtered out, so
 * only paths that need a network check reach the validator.
 */
namespace Evvovik.Business.Provisioning.Validators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Models.Access;
    using VelnoLin.Infrastructure.Core;
    using VelnoLin.Infrastructure.Core.Credentials;

    using Contracts.Validation;
    using Model;
    using Evvovik.Provisioning.Common.Resources.Properties;

    public class ServerRemoteSharesValidationContext : IServerRemoteSharesValidationContext
    {
        private readonly IModelAccessProvider<ServerProvisioningModel> _serverModelAccess;

        public ServerRemoteSharesValidationContext(IModelAccessProvider<ServerProvisioningModel> serverModelAccess)
        {
            _serverModelAccess = serverModelAccess ?? throw new ArgumentNullException(nameof(serverModelAccess));
        }

        /// <summary>
        /// ToArray runs the iterator to its end at once, so the model read access it holds across
        /// its yields is released before callers see the result; the array is empty when every
        /// share is local.
        /// </summary>
        public IEnumerable<ShareValidationInfo> InvolvedRemoteShares => InternalGetRemoteShareInfos().ToArray();

        public int RemoteShareCheckTimeOutInMs
        {
            get
            {
                using (_serverModelAccess.AccessForRead(out var serverModel))
                {
                    // The model stores seconds, so for example 30 becomes 30000 ms.
                    return serverModel.RemoteShareCheckTimeOutInSec * 1000;
                }
            }
        }

        public UserCredentials ImpersonationCredentials
        {
            get
            {
                using (_serverModelAccess.AccessForRead(out var serverModel))
                {
                    return new UserCredentials(serverModel.WindowsServiceUserName, serverModel.WindowsServicePassword);
                }
            }
        }

        private IEnumerable<ShareValidationInfo> InternalGetRemoteShareInfos()
        {
            using (_serverModelAccess.AccessForRead(out var serverModel))
            {
                if (!serverModel.MediaShare.UncPath.IsOnLocalHost)
                {
                    yield return new ShareValidationInfo
                    {
                        LocalizedShareName = Resources.Txt_RemoteMediaShare,
                        SharePath = serverModel.MediaShare.UncPath.ToString()
                    };
                }

                if (!serverModel.SecureMediaShare.UncPath.IsOnLocalHost)
                {
                    yield return new ShareValidationInfo
                    {
                        LocalizedShareName = Resources.Txt_RemoteSecureMediaShare,
                        SharePath = serverModel.SecureMediaShare.UncPath.ToString()
                    };
                }

                // The SQL backup share is judged by the SQL Server host, not by the DbBackupShare
                // path itself, and that path is passed on as stored.
                if (!NetworkHostHandler.IsOnLocalHostFast(serverModel.SqlServer))
                {
                    yield return new ShareValidationInfo
                    {
                        LocalizedShareName = Resources.Txt_RemoteSqlBackupShare,
                        SharePath = serverModel.DbBackupShare
                    };
                }
            }
        }
    }
}
