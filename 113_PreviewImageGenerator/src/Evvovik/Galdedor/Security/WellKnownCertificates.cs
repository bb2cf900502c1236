using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Galdedor.Security;

/// <summary>
/// Holds the identifiers for galdedor well known certificates.
/// </summary>
public abstract class WellKnownCertificates
{
    /// <summary>
    /// The galdedor root certificate (a root by self-signed certificate).
    /// </summary>
    public const string GaldedorRoot = "Galdedor[Root]";

    /// <summary>
    /// The new galdedor root certificate (a root by self-signed certificate).
    /// </summary>
    public const string GaldedorRoot2 = "Galdedor[Root2]";

    /// <summary>
    /// The galdedor issuer certificate.
    /// </summary>
    public const string GaldedorIssuer = "Galdedor[Issuer]";

    /// <summary>
    /// The galdedor server certificate.
    /// </summary>
    public const string GaldedorServer = "Galdedor[Server]";

    /// <summary>
    /// The galdedor client certificate.
    /// </summary>
    public const string GaldedorClient = "Galdedor[Client]";

    /// <summary>
    /// The galdedor server certificate for the sidiin proxy.
    /// </summary>
    public const string GaldedorSidiin = "Galdedor[Sidiin]";

    /// <summary>
    /// The galdedor client certificate for OptMan.
    /// </summary>
    public const string GaldedorOptMan = "Galdedor[OptMan]";

    /// <summary>
    /// The certificate for the preview image generator.
    /// </summary>
    public const string GaldedorPreviewImageGen = "Galdedor[PreviewImageGen]";

    /// <summary>
    /// The certificate for config migration services
    /// </summary>
    public const string GaldedorConfigMigration = "Galdedor[ConfigMigration]";

    /// <summary>
    /// The certificate for debug mode authentication signatures
    /// </summary>
    public const string GaldedorDebugMode = "Galdedor[DebugMode]";

    /// <summary>
    /// The certificate for log encryption
    /// </summary>
    public const string GaldedorLogEncryption = "Galdedor[LogEncryption]";

    /// <summary>
    /// The certificate for data encryption of sensitive data
    /// </summary>
    public const string GaldedorDataEncryption = "Galdedor[DataEncryption]";

    /// <summary>
    /// The certificate for code encryption
    /// </summary>
    public const string GaldedorCodeProtection = "Galdedor[CodeProtection]";

    /// <summary>
    /// The rabbitmq root certificate
    /// </summary>
    public const string GaldedorRabbitMQRoot = "Galdedor[RabbitMQRoot]";

    /// <summary>
    /// The certificate for rabbitmq clients
    /// </summary>
    public const string GaldedorRabbitMQClient = "Galdedor[RabbitMQClient]";

    /// <summary>
    /// The certificate for rabbitmq server
    /// </summary>
    public const string GaldedorRabbitMQServer = "Galdedor[RabbitMQServer]";

    /// <summary>
    /// The certificate for the legacy galdedor services
    /// </summary>
    public const string GaldedorLegacyServices = "GaldedorServices";

    /// <summary>
    /// The well known certificates used within galdedor.
    /// </summary>
    public static readonly IEnumerable<string> GaldedorPinnedCertificates = new[] { GaldedorRoot, GaldedorIssuer, GaldedorServer, GaldedorClient, GaldedorSidiin, GaldedorPreviewImageGen,
                                                                GaldedorOptMan, GaldedorConfigMigration, GaldedorDebugMode, GaldedorLogEncryption, GaldedorDataEncryption, GaldedorRoot2,
                                                                GaldedorCodeProtection, GaldedorRabbitMQRoot };
    /// <summary>
    /// The certificates used for the rabbitmq server.
    /// </summary>
    public static readonly IEnumerable<string> GaldedorRabbitMQPinnedCertificates =
        new[] { GaldedorRabbitMQRoot, GaldedorRabbitMQClient, GaldedorRabbitMQServer }.Concat(GaldedorPinnedCertificates).ToArray();
}
