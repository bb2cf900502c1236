/*
 * Moves RabbitMQ provisioning settings between the model, its restart DTO, built-in defaults and
 * detected environment info. Each method returns the model or DTO it worked on, and the copies to
 * and from the restart DTO cover the same eight fields. PopulateBy overwrites only the install
 * location, host name and port. Values set earlier for the virtual host, user, password, Erlang
 * directory and restart timeout therefore remain.
 */
#nullable disable
namespace Evvovik.Business.Provisioning.Extensions {
  using Evvovik.Business.Provisioning.Contracts;
  using Evvovik.Business.Provisioning.Models;
  using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
  using System;

  public static class RabbitMqProvisioningModelExtensions {
    /// <summary>
    /// Copies the eight restart fields onto the existing model instance and returns that instance.
    /// </summary>
    public static RabbitMqProvisioningModel CopyTo(
      this RabbitMqProvisioningRestartDto source,
      RabbitMqProvisioningModel targetModel) {
      targetModel.ServerHostName = source.ServerHostName;
      targetModel.ServicePort = source.ServicePort;
      targetModel.SidexisInstallLocation = source.SidexisInstallLocation;
      targetModel.VirtualHost = source.VirtualHost;
      targetModel.User = source.User;
      targetModel.Password = source.Password;
      targetModel.ErlangHomeDirectory = source.ErlangHomeDirectory;
      targetModel.ServiceRestartTimeOutInSeconds = source.ServiceRestartTimeOutInSeconds;
      return targetModel;
    }

    /// <summary>
    /// Both arguments must be non-null. When the detection info was filled by PopulateByServerJob,
    /// a descriptor without a RabbitMQ host or port yields the machine name and port 42932 here.
    /// </summary>
    public static RabbitMqProvisioningModel PopulateBy(
      this RabbitMqProvisioningModel rabbitMqModel,
      InstallationEnvironmentDetectionInfo environmentDetectionInfo) {
      Assert.AssertNotNull(rabbitMqModel, nameof (rabbitMqModel));
      Assert.AssertNotNull(environmentDetectionInfo, nameof (environmentDetectionInfo));
      rabbitMqModel.SidexisInstallLocation = environmentDetectionInfo.InstallLocation;
      rabbitMqModel.ServerHostName = environmentDetectionInfo.RabbitMqServerName;
      rabbitMqModel.ServicePort = environmentDetectionInfo.RabbitMqServicePort;
      return rabbitMqModel;
    }

    /// <summary>
    /// Sets fixed defaults, including the service account user and password. The host is this
    /// machine's name, the same fallback that environment detection uses.
    /// </summary>
    public static RabbitMqProvisioningModel InitWithDefaultValues(
      this RabbitMqProvisioningModel rabbitMqProvisioningModel) {
      rabbitMqProvisioningModel.ServerHostName = Environment.MachineName;
      rabbitMqProvisioningModel.ServicePort = 42932;
      rabbitMqProvisioningModel.VirtualHost = "sidexis";
      rabbitMqProvisioningModel.User = "sidexis4service";
      rabbitMqProvisioningModel.Password = "<rabbitmq-service-password>";
      rabbitMqProvisioningModel.ErlangHomeDirectory = "C:\\Program Files\\erl-24.1";
      rabbitMqProvisioningModel.ServiceRestartTimeOutInSeconds = 90;
      return rabbitMqProvisioningModel;
    }

    /// <summary>
    /// Builds a new DTO carrying the same eight fields that CopyTo reads back.
    /// </summary>
    public static RabbitMqProvisioningRestartDto ToRabbitMqProvisioningRestartDto(
      this RabbitMqProvisioningModel sourceModel) {
      return new RabbitMqProvisioningRestartDto() {
        ServerHostName = sourceModel.ServerHostName,
        ServicePort = sourceModel.ServicePort,
        SidexisInstallLocation = sourceModel.SidexisInstallLocation,
        VirtualHost = sourceModel.VirtualHost,
        User = sourceModel.User,
        Password = sourceModel.Password,
        ErlangHomeDirectory = sourceModel.ErlangHomeDirectory,
        ServiceRestartTimeOutInSeconds = sourceModel.ServiceRestartTimeOutInSeconds
      };
    }
  }
}
