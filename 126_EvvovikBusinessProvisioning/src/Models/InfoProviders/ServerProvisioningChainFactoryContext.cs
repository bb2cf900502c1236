/*
 * Answers the server chain factory's questions by reading the server provisioning model, and for
 * the XG flag the common model, through their access providers. Every property is a fresh read,
 * either inside a using block with AccessForRead or through the AccessModelForRead extension with
 * a selector, so successive reads are not taken under one lock. Several answers are derived from
 * the model rather than stored in it.
 */
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models.Access;

namespace Evvovik.Business.Provisioning.Models.InfoProviders
{
    public class ServerProvisioningChainFactoryContext : IServerProvisioningChainFactoryContext
    {
        private readonly IModelAccessProvider<ServerProvisioningModel> _modelAccess;
        private readonly IModelAccessProvider<CommonProvisioningModel> _commonModelAccess;

        public ServerProvisioningChainFactoryContext(
            IModelAccessProvider<ServerProvisioningModel> modelAccess,
            IModelAccessProvider<CommonProvisioningModel> commonModelAccess)
        {
            _modelAccess = modelAccess ?? throw new System.ArgumentNullException(nameof(modelAccess));
            _commonModelAccess = commonModelAccess ?? throw new System.ArgumentNullException(nameof(commonModelAccess));
        }

        public bool GeneratePreviewImages
        {
            get
            {
                using (_modelAccess.AccessForRead(out var model))
                    return model.GeneratePreviewImages;
            }
        }

        public bool ImportDemoData
        {
            get
            {
                using (_modelAccess.AccessForRead(out var model))
                    return model.ImportDemoData;
            }
        }

        public bool RegisterS4LicenseKey
        {
            get
            {
                // True only when LicenseKey has visible characters; null, empty or whitespace such
                // as three spaces gives false.
                using (_modelAccess.AccessForRead(out var model))
                    return !string.IsNullOrWhiteSpace(model.LicenseKey);
            }
        }

        public bool SidexisXgInstallationWasFound
        {
            get
            {
                // Reads the common model, not the server model, through the second provider.
                return _commonModelAccess.AccessModelForRead(model => model.SidexisXgInstallationWasFound);
            }
        }

        public bool AdjustDuplicatePatients
        {
            get
            {
                // Derived from the duplicate count: 0 gives false, and 1 or more gives true.
                return _modelAccess.AccessModelForRead(model => model.DuplicatePatients.DuplicatePatientsTotalAmount > 0);
            }
        }

        public bool PopulateRemoteMediaShare
        {
            get
            {
                return _modelAccess.AccessModelForRead(model => model.IsPopulateRemoteMediaShareNeeded);
            }
        }

        public bool SetS4AdminPassword
        {
            get
            {
                // True when S4AdminPassword passes IsNotNullOrEmpty.
                return _modelAccess.AccessModelForRead(model => model.S4AdminPassword.IsNotNullOrEmpty());
            }
        }
    }
}
