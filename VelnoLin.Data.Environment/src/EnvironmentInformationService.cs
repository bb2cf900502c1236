using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Environment.Contracts;
using VelnoLin.Tools.Configuration;

namespace VelnoLin.Data.Environment
{
    /// <summary>
    /// Tells which server the data services run on: its identifier, made on the server's first start and kept in its
    /// data folder (the file "ServerId"), that identifier as text (the server UID), and the server's name as the
    /// service consumer configuration gives it (OwsServer), else the machine's name.
    /// </summary>
    public class EnvironmentInformationService : IEnvironmentInformationService
    {
        public const string ServerIdFileName = "ServerId";

        private readonly Lazy<Guid> _serverId;
        private readonly Func<string> _serverTarget;

        public EnvironmentInformationService(string dataFolder, Func<ServiceConsumerConfiguration> serviceConsumerConfiguration)
        {
            if (string.IsNullOrEmpty(dataFolder))
                throw new ArgumentException("The data folder is needed.", nameof(dataFolder));
            if (serviceConsumerConfiguration == null)
                throw new ArgumentNullException(nameof(serviceConsumerConfiguration));

            _serverId = new Lazy<Guid>(() => ReadOrCreateServerId(Path.Combine(dataFolder, ServerIdFileName)));
            _serverTarget = () =>
            {
                var server = serviceConsumerConfiguration()?.Server;
                return string.IsNullOrWhiteSpace(server) ? System.Environment.MachineName : server;
            };
        }

        public Guid GetServerId() => _serverId.Value;

        public string GetServerTarget() => _serverTarget();

        public string GetServerUid() => GetServerId().ToString("D");

        public Task<Guid> GetServerIdAsync(CancellationToken cancellationToken = default) => Task.FromResult(GetServerId());

        public Task<string> GetServerTargetAsync(CancellationToken cancellationToken = default) => Task.FromResult(GetServerTarget());

        public Task<string> GetServerUidAsync(CancellationToken cancellationToken = default) => Task.FromResult(GetServerUid());

        private static Guid ReadOrCreateServerId(string path)
        {
            if (File.Exists(path))
                return Guid.Parse(File.ReadAllText(path).Trim());

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var serverId = Guid.NewGuid();
            File.WriteAllText(path, serverId.ToString("D"));
            return serverId;
        }
    }
}
