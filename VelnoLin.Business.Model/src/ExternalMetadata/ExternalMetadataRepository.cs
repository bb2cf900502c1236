using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.Model.ExternalMetaData.Namespace
{
    /// <summary>
    /// Finds the stored external metadata of targets in their folders on the media share: those of the metadata
    /// namespaces (<see cref="Namespace.TargetFolder"/>, system Evvovik) and those of the key-value store
    /// (Metadata.KeyValueStore\&lt;first four characters of the anchor Guid&gt;\&lt;anchor Guid&gt;, system
    /// KeyValueStore). The paths are relative to the media share, as the chunk service takes them.
    /// </summary>
    public class ExternalMetadataRepository : IExternalMetadataRepository
    {
        /// <summary>The key-value store's folder on the media share (the file key-value store's StoreFolder).</summary>
        private const string KeyValueStoreFolder = "Metadata.KeyValueStore";

        private readonly IMediaShare _mediaShare;

        public ExternalMetadataRepository(IMediaShare mediaShare)
        {
            _mediaShare = mediaShare ?? throw new ArgumentNullException(nameof(mediaShare));
        }

        public IEnumerable<string> FindSubPathsForTargets(IEnumerable<Guid> targetGuids, MetadataSystem metadataSystem)
        {
            if (targetGuids == null)
            {
                throw new ArgumentNullException(nameof(targetGuids));
            }

            var share = _mediaShare.UncPath;
            return targetGuids.Distinct()
                .Select(targetGuid => Path.Combine(share, TargetFolder(targetGuid, metadataSystem)))
                .Where(Directory.Exists)
                .SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                .Select(file => file.Substring(share.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
                .ToList();
        }

        public IEnumerable<string> FindAllPathsForTargets(IEnumerable<Guid> targetGuids)
        {
            var targets = targetGuids?.ToList() ?? throw new ArgumentNullException(nameof(targetGuids));
            return FindSubPathsForTargets(targets, MetadataSystem.Evvovik).Concat(FindSubPathsForTargets(targets, MetadataSystem.KeyValueStore)).ToList();
        }

        private static string TargetFolder(Guid targetGuid, MetadataSystem metadataSystem)
        {
            switch (metadataSystem)
            {
                case MetadataSystem.Evvovik:
                    return Namespace.TargetFolder(targetGuid);
                case MetadataSystem.KeyValueStore:
                    var guid = targetGuid.ToString("D");
                    return Path.Combine(KeyValueStoreFolder, guid.Substring(0, 4), guid);
                default:
                    throw new ArgumentOutOfRangeException(nameof(metadataSystem), metadataSystem, "No such metadata system.");
            }
        }
    }

    /// <summary>
    /// Registers the external metadata repository of the stations and the server, where the planning API's facade (118)
    /// lists the keys its add-ons stored.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service)]
    public class ExternalMetadataRepositoryBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // The media share is resolved when metadata is first looked for.
            container.Fluent(config =>
            {
                config
                    .Register<IExternalMetadataRepository>(() => new ExternalMetadataRepository(container.Resolve<IMediaShare>()))
                    .Singleton();
            });
        }
    }
}
