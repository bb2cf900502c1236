using System;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Linq;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The server's notification services, pointed by the server's configuration at the RabbitMQ server that
    /// tests/Notifications.Tests/rabbitmq-setup.sh starts (TLS on 127.0.0.1:5671 with its test certificates under the
    /// certificate names the server's start configures), connect; a lock taken at the server's lock service is sent.
    /// </summary>
    public partial class ServerStartTests
    {
        [Fact]
        public async Task ServerStart_NotificationServices_ConnectToTheMessageBrokerAndSendTheLockChanges()
        {
            var logFile = Path.Combine(_server.Folder, "Logs", "SidexisRestService.log");
            for (var i = 0; i < 60 && !File.ReadAllText(logFile).Contains("Successfully connected to the notification system"); i++)
                await Task.Delay(500);
            var locks = new ChannelFactory<ILockService>(new BasicHttpBinding(), $"http://127.0.0.1:{_server.ServiceHostPort}/VelnoLin/ReadWriteLockService");
            try
            {
                var lockService = locks.CreateChannel();
                lockService.Register("ServerNotificationTests");
                lockService.AcquireLocks("ServerNotificationTests", new[] { new LockRequest(Guid.NewGuid(), LockLevel.Write, LockType.Write) });
            }
            finally
            {
                locks.Abort();
            }

            var log = File.ReadAllText(logFile);
            Assert.Contains("Successfully connected to the notification system at 127.0.0.1:5671/notifications", log);
            Assert.DoesNotContain("configured before usage", log);
            Assert.Contains("LockInfosChangedNotification.. to exchange Locks_Exchange", log);
        }

        /// <summary>
        /// Points the server's notification services at the test broker, with its certificate files under the names the
        /// server's start configures (the broker's client certificate and root, the data encryption certificate and
        /// its root).
        /// </summary>
        private static void UseTestMessageBroker(string configFile)
        {
            const string certificates = "/tmp/velnolin-notifications-tls/";
            var config = XDocument.Load(configFile);
            var notifications = config.Root.Element("notificationConfiguration");
            notifications.Element("Port").SetAttributeValue("value", 5671);
            notifications.Element("VirtualHost").SetAttributeValue("value", "notifications");
            foreach (var (name, file) in new[] { ("Sidexis[RabbitMQClient]", "client.pfx"), ("Sidexis[RabbitMQRoot]", "ca.pem"), ("Sidexis[DataEncryption]", "data-a.pfx"), ("Sidexis[Root]", "ca.pem") })
            {
                config.Root.Element("appSettings").Add(new XElement("add", new XAttribute("key", "OwsCertificateStore:" + name), new XAttribute("value", certificates + file)),
                    new XElement("add", new XAttribute("key", "OwsCertificateStore:" + name + ":Password"), new XAttribute("value", "notifications-test")));
            }

            config.Save(configFile);
        }
    }
}
