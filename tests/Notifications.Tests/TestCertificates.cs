using System;
using System.IO;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Services.Notifications.Connector.RabbitMq;

namespace Notifications.Tests
{
    /// <summary>
    /// The certificates App.config names; make-test-certificates.sh makes their files.
    /// </summary>
    internal static class TestCertificates
    {
        public const string Client = "NotificationsTestClient";
        public const string Root = "NotificationsTestRoot";
        public const string DataA = "NotificationsTestDataA";
        public const string DataB = "NotificationsTestDataB";
        /// <summary>
        /// No file is configured under this name, so the debug features stay off (release mode).
        /// </summary>
        public const string DebugFeatures = "NotificationsTestDebugFeatures";
        public const string Directory = "/tmp/velnolin-notifications-tls";

        public static readonly string[] Pinned = { Root };

        private static readonly Lazy<(IDataEncryptor A, IDataEncryptor B)> _encryptors = new Lazy<(IDataEncryptor, IDataEncryptor)>(() =>
        {
            AssertFilesExist();
            DataEncryptor.Initialize(DataB, Pinned);
            var b = DataEncryptor.Instance;
            // Key A stays the data encryptor of the process, the one the RabbitMQ connector uses.
            DataEncryptor.Initialize(DataA, Pinned);
            return (DataEncryptor.Instance, b);
        });

        private static readonly Lazy<bool> _connectorConfigured = new Lazy<bool>(() =>
        {
            AssertFilesExist();
            try
            {
                OwsDebugFeatureManager.GetInstance().Initialize(DebugFeatures, Pinned);
            }
            catch (InvalidOperationException)
            {
                // Initialized already in this process.
            }
            RabbitMqConnector.Configure(Client, Pinned);
            return true;
        });

        public static IDataEncryptor EncryptorA => _encryptors.Value.A;

        public static IDataEncryptor EncryptorB => _encryptors.Value.B;

        /// <summary>
        /// Sets up the process as the connector needs it: its client certificate, the pinned test
        /// root and the data encryptor.
        /// </summary>
        public static void ConfigureRabbitMqConnector()
        {
            _ = _encryptors.Value;
            _ = _connectorConfigured.Value;
        }

        private static void AssertFilesExist()
        {
            if (!File.Exists(Path.Combine(Directory, "client.pfx")) || !File.Exists(Path.Combine(Directory, "data-b.pfx")))
                throw new InvalidOperationException(
                    $"The test certificates are missing in {Directory}; run tests/Notifications.Tests/rabbitmq-setup.sh first.");
        }
    }
}
