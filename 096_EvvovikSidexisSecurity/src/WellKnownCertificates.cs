using System.Collections.Generic;
using VelnoLin.Business.Model.Configuration;

// ReSharper disable InconsistentNaming

namespace Evvovik.Sidexis.Security
{
  /// <summary>
  /// The well-known certificates.
  /// </summary>
  public abstract class WellKnownCertificates
  {
    /// <summary>
    /// The certificate marker for the Sidexis root certificate.
    /// </summary>
    public const string SidexisRoot = "Sidexis[Root]";

    /// <summary>
    /// The certificate marker for the Sidexis root 2 certificate.
    /// </summary>
    public const string SidexisRoot2 = "Sidexis[Root2]";

    /// <summary>
    /// The certificate marker for the Sidexis issuer certificate.
    /// </summary>
    public const string SidexisIssuer = "Sidexis[Issuer]";

    /// <summary>
    /// The certificate marker for the Sidexis server certificate.
    /// </summary>
    public const string SidexisServer = "Sidexis[Server]";

    /// <summary>
    /// The certificate marker for the Sidexis client certificate.
    /// </summary>
    public const string SidexisClient = "Sidexis[Client]";

    /// <summary>
    /// The certificate marker for the Sidexis Sidiin package certificate.
    /// </summary>
    public const string SidexisSidiin = "Sidexis[Sidiin]";

    /// <summary>
    /// The certificate marker for the Sidexis Options Manager package certificate.
    /// </summary>
    public const string SidexisOptMan = "Sidexis[OptMan]";

    /// <summary>
    /// The certificate marker for the Sidexis Preview Image Generator package certificate.
    /// </summary>
    public const string SidexisPreviewImageGen = "Sidexis[PreviewImageGen]";

    /// <summary>
    /// The certificate marker for the Sidexis Config Migration package certificate.
    /// </summary>
    public const string SidexisConfigMigration = "Sidexis[ConfigMigration]";

    /// <summary>
    /// The certificate marker for the Sidexis debug mode package certificate.
    /// </summary>
    public const string SidexisDebugMode = "Sidexis[DebugMode]";

    /// <summary>
    /// The certificate marker for the Sidexis log encryption package certificate.
    /// </summary>
    public const string SidexisLogEncryption = "Sidexis[LogEncryption]";

    /// <summary>
    /// The certificate marker for the Sidexis data encryption package certificate.
    /// </summary>
    public const string SidexisDataEncryption = "Sidexis[DataEncryption]";

    /// <summary>
    /// The certificate marker for the Sidexis code protection certificate.
    /// </summary>
    public const string SidexisCodeProtection = "Sidexis[CodeProtection]";

    /// <summary>
    /// The certificate marker for the Sidexis RabbitMQ root certificate.
    /// </summary>
    public const string SidexisRabbitMQRoot = "Sidexis[RabbitMQRoot]";

    /// <summary>
    /// The certificate marker for the Sidexis RabbitMQ Client certificate.
    /// </summary>
    public const string SidexisRabbitMQClient = "Sidexis[RabbitMQClient]";

    /// <summary>
    /// The certificate marker for the Sidexis RabbitMQ Server certificate.
    /// </summary>
    public const string SidexisRabbitMQServer = "Sidexis[RabbitMQServer]";

    /// <summary>
    /// The legacy certificate marker for the Sidexis Services certificate.
    /// </summary>
    public const string SidexisLegacyServices = "SidexisServices";

    /// <summary>
    /// The Sidexis certificates.
    /// </summary>
    public static readonly IEnumerable<string> SidexisPinnedCertificates = new List<string> { SidexisRoot, SidexisRoot2, SidexisIssuer };

    /// <summary>
    /// The certificates to pin RabbitMQ to.
    /// </summary>
    public static readonly IEnumerable<string> SidexisRabbitMQPinnedCertificates = new List<string> { SidexisRabbitMQRoot };
  }
}
