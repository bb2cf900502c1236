/*
 * Defines fixed certificate names as string constants and groups them into two static pinned
 * lists. The general list holds every bracketed name declared here. The RabbitMQ list narrows that
 * to the two roots, the issuer and the three RabbitMQ entries. Callers can refer to a single name
 * through its constant or test membership against one of the lists. The class is abstract and has
 * only static members, so it cannot be instantiated directly.
 */
namespace Evvovik.Sidexis.Security
{
    using System.Collections.Generic;

    public abstract class WellKnownCertificates
    {
        #region Constants and Fields

        public const string SidexisRoot = "Sidexis[Root]";

        public const string SidexisRoot2 = "Sidexis[Root2]";

        public const string SidexisIssuer = "Sidexis[Issuer]";

        public const string SidexisServer = "Sidexis[Server]";

        public const string SidexisClient = "Sidexis[Client]";

        public const string SidexisSidiin = "Sidexis[Sidiin]";

        public const string SidexisOptMan = "Sidexis[OptMan]";

        public const string SidexisPreviewImageGen = "Sidexis[PreviewImageGen]";

        public const string SidexisConfigMigration = "Sidexis[ConfigMigration]";

        public const string SidexisDebugMode = "Sidexis[DebugMode]";

        public const string SidexisLogEncryption = "Sidexis[LogEncryption]";

        public const string SidexisDataEncryption = "Sidexis[DataEncryption]";

        public const string SidexisCodeProtection = "Sidexis[CodeProtection]";

        public const string SidexisRabbitMQRoot = "Sidexis[RabbitMQRoot]";

        public const string SidexisRabbitMQClient = "Sidexis[RabbitMQClient]";

        public const string SidexisRabbitMQServer = "Sidexis[RabbitMQServer]";

        /// <summary>
        /// Unlike the other names, this one has no bracketed form and appears in neither pinned
        /// list.
        /// </summary>
        public const string SidexisLegacyServices = "SidexisServices";

        /// <summary>
        /// Sixteen entries, one per bracketed constant. CodeProtection is listed before
        /// LogEncryption, which departs from the declaration order and matters only to code that
        /// depends on position.
        /// </summary>
        public static readonly IEnumerable<string> SidexisPinnedCertificates = new List<string>
        {
            WellKnownCertificates.SidexisRoot, 
            WellKnownCertificates.SidexisRoot2,
            WellKnownCertificates.SidexisIssuer,
            WellKnownCertificates.SidexisServer, 
            WellKnownCertificates.SidexisClient,
            WellKnownCertificates.SidexisSidiin, 
            WellKnownCertificates.SidexisOptMan, 
            WellKnownCertificates.SidexisPreviewImageGen,
            WellKnownCertificates.SidexisConfigMigration,
            WellKnownCertificates.SidexisDebugMode,
            WellKnownCertificates.SidexisCodeProtection,
            WellKnownCertificates.SidexisLogEncryption,
            WellKnownCertificates.SidexisDataEncryption,
            WellKnownCertificates.SidexisRabbitMQRoot,
            WellKnownCertificates.SidexisRabbitMQClient,
            WellKnownCertificates.SidexisRabbitMQServer
        };

        /// <summary>
        /// Six entries, each also present in SidexisPinnedCertificates. Names such as Server or
        /// Client are not matched by this list.
        /// </summary>
        public static readonly IEnumerable<string> SidexisRabbitMQPinnedCertificates = new List<string>
        {
            WellKnownCertificates.SidexisRoot,
            WellKnownCertificates.SidexisRoot2,
            WellKnownCertificates.SidexisIssuer,
            WellKnownCertificates.SidexisRabbitMQRoot,
            WellKnownCertificates.SidexisRabbitMQClient,
            WellKnownCertificates.SidexisRabbitMQServer
        };

        #endregion
    }
}
