/*
 * Carries the batch file, working directory and arguments for the server COM unregistration step
 * through IComBatchExecutionOperation. It lacks the COM application ID, name and user that the
 * registration command also holds.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepServerComUnregistrationDescription))]
    public class ServerComUnregistrationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IComBatchExecutionOperation
    {
        public String BatchFile { get; set; }
        
        public String WorkingDirectory { get; set; }
        
        public string Arguments { get; set; }
    }
}
