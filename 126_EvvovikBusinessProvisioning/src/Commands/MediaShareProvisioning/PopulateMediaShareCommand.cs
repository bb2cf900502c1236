/*
 * Holds the inputs for the media-share population step as settable properties with no behavior of
 * its own, exposed through the IPopulateMediaShare contract. Nothing is initialized or validated
 * here, so unset references stay null. The alias declared inside the namespace binds MediaShare to
 * the model type ahead of any same-named type reachable through the using directives.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.Core.Credentials;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.MediaShareProvisioning
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    /// <summary>
    /// nameof keeps the resource key compile-checked, so renaming the resource property updates
    /// this reference.
    /// </summary>
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepPopulateMediaShareDescription))]
    public class PopulateMediaShareCommand : ICommand, IPopulateMediaShare
    {
        public UserCredentials ImpersonationUserCredentials { get; set; }
        public string ServerSetupSourceDirectory { get; set; }
        public MediaShare PublicMediaShare { get; set; }
        public MediaShare SecureMediaShare { get; set; }
        public string[] SecureMediaShareMoveBlackList { get; set; }
        public StationSpecificConfigurationDeploymentDescriptor[] StationSpecificConfigFileDeploymentDescriptors { get; set; }
        public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }
    }
}
