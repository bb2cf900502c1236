using System.Collections.Generic;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Services.Notifications.Connector.RabbitMq;

namespace Evvovik.Sidexis.Security
{
  /// <summary>
  /// The common security settings configurator.
  /// </summary>
  public static class CommonSecuritySettingsConfigurator
  {
    /// <summary>
    /// Configures this instance.
    /// </summary>
    /// <param name="logFileAppendersWithEncryption">The names of the file appenders for which encryption shall be enabled.</param>
    public static void Configure(
      IEnumerable<string> logFileAppendersWithEncryption)
    {
      // debug mode (needs to be processed first because of things that have to be logged)
      var debugFeatureManager = OwsDebugFeatureManager.GetInstance();
      // Debug mode is read before logging is used, and is checked against the root, root 2 and
      // issuer markers, so debug features come only from a certificate under one of those.
      debugFeatureManager.Initialize(WellKnownCertificates.SidexisDebugMode, WellKnownCertificates.SidexisPinnedCertificates);
      // Log encryption is enabled on this same logger service only after the debug information has
      // been written, so that first line goes out before the appenders are encrypted.
      var loggerService = LoggerService.GetInstance();
      var logger = loggerService.GetLogger(typeof(CommonSecuritySettingsConfigurator));
      logger.Info(debugFeatureManager.GetDebugFeaturesInformation());

      // log encryption
      loggerService.EnableLogEncryption(logFileAppendersWithEncryption, WellKnownCertificates.SidexisLogEncryption, WellKnownCertificates.SidexisPinnedCertificates);

      // data encryption
      DataEncryptor.Initialize(WellKnownCertificates.SidexisDataEncryption, WellKnownCertificates.SidexisPinnedCertificates);

      // RabbitMQ connection
      RabbitMqConnector.Configure(WellKnownCertificates.SidexisRabbitMQClient, WellKnownCertificates.SidexisRabbitMQPinnedCertificates);
    }
  }
}
