/*
 * Answers the client chain factory's questions from the shared common provisioning model. Each
 * property takes its own read access, copies one flag and releases the lock when the using block
 * ends. As a result, two properties read one after another may see different model states if a
 * writer runs in between.
 */
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Business.Provisioning.Models.Access;

namespace Evvovik.Business.Provisioning.Models.InfoProviders
{
    public class ClientProvisioningChainFactoryContext : IClientProvisioningChainFactoryContext
    {
        private readonly IModelAccessProvider<CommonProvisioningModel> _modelAccess;

        public ClientProvisioningChainFactoryContext(IModelAccessProvider<CommonProvisioningModel> modelAccess)
        {
            _modelAccess = modelAccess ?? throw new System.ArgumentNullException(nameof(modelAccess));
        }

        public bool SidexisXgInstallationWasFound
        {
            get
            {
                using (_modelAccess.AccessForRead(out var model))
                    return model.SidexisXgInstallationWasFound;
            }
        }

        public bool IsSidexisServerInstallationInvolved
        {
            get
            {
                using (_modelAccess.AccessForRead(out var model))
                    return model.IsSidexisServerInstallationInvolved;
            }
        }
    }
}
