/*
 * Declares parameter objects for Windows account and virtualization steps. As in the other command
 * files, each class only holds auto-properties and takes its step text from a Resources key named
 * through nameof.
 */
namespace Evvovik.Business.Provisioning.Commands.CommonProvisioning;

using Evvovik.Provisioning.Common.Resources.Properties;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.IO;


[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepDeleteWindowsUserDescription))]
public class DeleteSidexis4WindowsUserCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
{
    public string UserName { get; set; }
}

/// <summary>
/// XgServerVirtualizationCommand and XgClientVirtualizationCommand have identical IXgVirtualization
/// properties and the same description key, so only their types tell the server and client steps
/// apart.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepXgVirtualizationDescription))]
public class XgServerVirtualizationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IXgVirtualization
{
    public System.Collections.Generic.IList<string> DestinationFolders { get; set; }

    public string SidexisProxyFolder { get; set; }

    public string SidexisProxyExeSource { get; set; }

    public string SidexisProxyIniSource { get; set; }

}

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepXgVirtualizationDescription))]
public class XgClientVirtualizationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IXgVirtualization
{
    public System.Collections.Generic.IList<string> DestinationFolders { get; set; }

    public string SidexisProxyFolder { get; set; }

    public string SidexisProxyExeSource { get; set; }

    public string SidexisProxyIniSource { get; set; }
}

/// <summary>
/// Names Resources by its full namespace instead of through the using directive; both forms resolve
/// to the same class. GroupMemberships is null until assigned, and PasswordNeverExpires reads false
/// unless set.
/// </summary>
[CommandDescription(
    typeof(Evvovik.Provisioning.Common.Resources.Properties.Resources),
    nameof(Evvovik.Provisioning.Common.Resources.Properties.Resources.ProvisioningStepWindowsUserDescription))]
public class CreateOrReplaceSidexis4WindowsUserCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
{
    public WindowsAccountDescriptor[] GroupMemberships { get; set; }

    public string Password { get; set; }

    public bool PasswordNeverExpires { get; set; }

    public string UserName { get; set; }
}
