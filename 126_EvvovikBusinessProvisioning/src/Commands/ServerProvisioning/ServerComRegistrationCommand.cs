/*
 * Carries what the server COM registration step needs through two contracts. The batch file,
 * arguments and working directory are the same values ServerComUnregistrationCommand carries for
 * IComBatchExecutionOperation, while the COM application ID, user and name are extra here.
 */
using System;
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepServerComRegistrationDescription))]
    public class ServerComRegistrationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IComBatchExecutionOperation, IComPrivilegesOperation
    {
        public String Arguments { get; set; }

        public String BatchFile { get; set; }

        public Guid ComApplicationId { get; set; }

        public String ComApplicationUser { get; set; }

        public String ComApplicationName { get; set; }

        public String WorkingDirectory { get; set; }
    }
}
