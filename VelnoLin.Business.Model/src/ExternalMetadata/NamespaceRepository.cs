using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.Model.ExternalMetaData.Namespace
{
    /// <summary>
    /// The metadata namespaces of the station. A namespace is there for every name asked for (the program's own
    /// namespaces are used without being defined); one is defined once a plug-in defines it.
    /// </summary>
    public class NamespaceRepository : INamespaceRepository, INamespaceDefiner
    {
        private readonly Func<IChunkService> _chunkService;
        private readonly ConcurrentDictionary<string, Namespace> _namespaces = new ConcurrentDictionary<string, Namespace>(StringComparer.Ordinal);
        private readonly ConcurrentDictionary<string, bool> _defined = new ConcurrentDictionary<string, bool>(StringComparer.Ordinal);

        public NamespaceRepository(Func<IChunkService> chunkService)
        {
            _chunkService = chunkService ?? throw new ArgumentNullException(nameof(chunkService));
        }

        public INamespace GetNamespaceFor(string name)
        {
            return GetOrAdd(name);
        }

        /// <summary>
        /// Deletes every metadata file of the target, of all namespaces, from the patient data folder; gives the
        /// paths of the deleted files.
        /// </summary>
        public IEnumerable<string> DeleteMetadata(Guid targetGuid, string pdataPath)
        {
            if (string.IsNullOrEmpty(pdataPath))
            {
                throw new ArgumentException("The patient data folder is needed.", nameof(pdataPath));
            }

            var folder = Path.Combine(pdataPath, Namespace.TargetFolder(targetGuid));
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }

            var deleted = new List<string>();
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                File.Delete(file);
                deleted.Add(file);
            }

            Directory.Delete(folder, true);
            return deleted;
        }

        public INamespaceBuilder DefineNamespaceFor(string name)
        {
            var ns = GetOrAdd(name);
            _defined[name] = true;
            return new NamespaceBuilder(ns);
        }

        public bool NamespaceIsDefinedFor(string name)
        {
            return name != null && _defined.ContainsKey(name);
        }

        private Namespace GetOrAdd(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A metadata namespace needs a name.", nameof(name));
            }

            return _namespaces.GetOrAdd(name, key => new Namespace(key, _chunkService));
        }

        private sealed class NamespaceBuilder : INamespaceBuilder
        {
            private readonly Namespace _namespace;

            public NamespaceBuilder(Namespace ns)
            {
                _namespace = ns;
            }

            public INamespaceBuilder DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey)
            {
                _namespace.DefineTypedMetadata(targetType, metadataType, targetKey, metadataKey);
                return this;
            }
        }
    }

    /// <summary>
    /// Registers the one namespace repository of the station (and of the server, where the add-ons' server migrations
    /// define their namespaces), as the namespace locator and definer too.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.PreviewImageGen, RestRole.Service)]
    public class NamespaceRepositoryBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // The chunk service is resolved when metadata is first read or written.
            container.Fluent(config =>
            {
                config
                    .Register(() => new NamespaceRepository(() => container.Resolve<IChunkService>()))
                    .SetRole<INamespaceRepository>()
                    .SetRole<INamespaceLocator>()
                    .SetRole<INamespaceDefiner>()
                    .Singleton();
            });
        }
    }
}
