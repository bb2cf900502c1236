/*
 * Supplies the client share check with its inputs, each read from the client provisioning model
 * under read access: the public media share, the timeout, and the service discovery file path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using VelnoLin.Business.Provisioning.Configuration;

using Evvovik.Business.Provisioning.Contracts.Validation;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models.Access;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Validators
{
    public class ClientOnlySharesValidationContext : IClientOnlySharesValidationContext
    {
        private readonly IModelAccessProvider<ClientProvisioningModel> _accessProvider;

        public ClientOnlySharesValidationContext(IModelAccessProvider<ClientProvisioningModel> accessProvider)
        {
            _accessProvider = accessProvider ?? throw new ArgumentNullException(nameof(accessProvider));
        }

        /// <summary>
        /// ToArray runs the iterator to its end, so read access is released before the caller sees
        /// the result. Each property access takes access anew.
        /// </summary>
        public IEnumerable<ShareValidationInfo> InvolvedShares => GetInvolvedShares().ToArray();

        public int ShareCheckTimeOutInMs
        {
            get
            {
                ClientProvisioningModel model;
                using (_accessProvider.AccessForRead(out model))
                {
                    // The model stores seconds; e.g. 30 becomes 30000 ms.
                    return model.ShareCheckTimeOutInSec * 1000;
                }
            }
        }

        public IEnumerable<string> InvolvedMandatoryFiles => GetInvolvedMandatoryFiles().ToArray();

        private IEnumerable<ShareValidationInfo> GetInvolvedShares()
        {
            ClientProvisioningModel model;
            // The using sits inside an iterator, so access is held until enumeration finishes or
            // the enumerator is disposed.
            using (_accessProvider.AccessForRead(out model))
            {
                yield return new ShareValidationInfo
                {
                    LocalizedShareName = Resources.Txt_RemoteMediaShare,
                    SharePath = model.PublicMediaShare.FastPath
                };
            }
        }

        private IEnumerable<string> GetInvolvedMandatoryFiles()
        {
            ClientProvisioningModel model;
            using (_accessProvider.AccessForRead(out model))
            {
                // Built from the share path, then the deployment sub-path, then the fixed file
                // name.
                string serviceDiscoveryFileFullName = Path.Combine(model.PublicMediaShare.FastPath, ServiceDiscoveryConfigGlobalInfo.ServiceDiscoveryXmlDeploymentShareSubPath, "servicediscovery.xml");
                yield return serviceDiscoveryFileFullName;
            }
        }
    }
}
