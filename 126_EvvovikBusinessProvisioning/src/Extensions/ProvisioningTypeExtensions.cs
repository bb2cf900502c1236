/*
 * Maps between InstallationPackage and ProvisioningType, with six cases in each direction. Both
 * methods are named ToProvisioningType and are told apart by the type they extend. Any value
 * outside the six cases, such as an undefined integer cast to the enum, throws
 * ArgumentOutOfRangeException with a message built by ToLogMessageInternal.
 */
#nullable disable
namespace Evvovik.Business.Provisioning.Extensions {
  using Evvovik.Business.Provisioning.Contracts;
  using Evvovik.Business.Provisioning.Execution;
  using Evvovik.Business.Provisioning.Models;
  using System;
  public static class ProvisioningTypeExtensions {
    /// <summary>
    /// For example, InstallationPackage.SqlServerProvisioning becomes ProvisioningType.SqlServer,
    /// and the overload below maps it back. The two methods are inverses over the six listed
    /// values.
    /// </summary>
    public static ProvisioningType ToProvisioningType(this InstallationPackage installationPackage) {
      switch (installationPackage) {
        case InstallationPackage.CommonProvisioning:
          return ProvisioningType.Common;
        case InstallationPackage.SqlServerProvisioning:
          return ProvisioningType.SqlServer;
        case InstallationPackage.RabbitMqServerProvisioning:
          return ProvisioningType.RabbitMqServer;
        case InstallationPackage.MediaShareProvisioning:
          return ProvisioningType.MediaShare;
        case InstallationPackage.ServerProvisioning:
          return ProvisioningType.Server;
        case InstallationPackage.ClientProvisioning:
          return ProvisioningType.Client;
        // An enum member without a matching case here throws instead of mapping to a default.
        default:
          throw new ArgumentOutOfRangeException(nameof (installationPackage), "Unable to convert " + installationPackage.ToLogMessageInternal() + " to ProvisioningType");
      }
    }

    /// <summary>
    /// Despite its name, this overload goes the other way, from ProvisioningType to
    /// InstallationPackage.
    /// </summary>
    public static InstallationPackage ToProvisioningType(
      this ProvisioningType provisioningType) {
      switch (provisioningType) {
        case ProvisioningType.Common:
          return InstallationPackage.CommonProvisioning;
        case ProvisioningType.SqlServer:
          return InstallationPackage.SqlServerProvisioning;
        case ProvisioningType.RabbitMqServer:
          return InstallationPackage.RabbitMqServerProvisioning;
        case ProvisioningType.MediaShare:
          return InstallationPackage.MediaShareProvisioning;
        case ProvisioningType.Server:
          return InstallationPackage.ServerProvisioning;
        case ProvisioningType.Client:
          return InstallationPackage.ClientProvisioning;
        default:
          // The same throw applies to any ProvisioningType value outside the six cases.
          throw new ArgumentOutOfRangeException(nameof (provisioningType), "Unable to convert " + provisioningType.ToLogMessageInternal() + " to InstallationPackage");
      }
    }
  }
}
