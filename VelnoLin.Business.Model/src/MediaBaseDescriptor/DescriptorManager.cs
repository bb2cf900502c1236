using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.Model.MediaBaseDescriptor
{
    /// <summary>
    /// Creates, stores and finds the media descriptors through the descriptor data service. A descriptor found or
    /// saved is kept by its logical name, so later lookups do not ask the service again; names not found are
    /// asked again each time (another station may store them meanwhile). A descriptor's icon is a PNG stored
    /// through the chunk service under the record's virtual path, which the record keeps as its IconPath.
    /// </summary>
    public class DescriptorManager : IMediaBaseDescriptorManager
    {
        private const string IconExtension = ".png";

        private readonly IMediaBaseDescriptorDataService _dataService;
        private readonly Func<IChunkService> _chunkService;
        private readonly ConcurrentDictionary<string, MediaBaseDescriptorModel> _known = new ConcurrentDictionary<string, MediaBaseDescriptorModel>(StringComparer.Ordinal);

        public DescriptorManager(IMediaBaseDescriptorDataService dataService, Func<IChunkService> chunkService)
        {
            _dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
            _chunkService = chunkService ?? throw new ArgumentNullException(nameof(chunkService));
        }

        public IMediaBaseDescriptorModel GetByLogicalName(string logicalName)
        {
            return TryGetByLogicalName(logicalName)
                   ?? throw new KeyNotFoundException($"No media descriptor has the logical name '{logicalName}'.");
        }

        public IMediaBaseDescriptorModel TryGetByLogicalName(string logicalName)
        {
            return TryGetModel(logicalName);
        }

        public IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(string logicalName, MediaCategory category, MediaClassification classification,
            bool isXRay, bool isDisplayable, IList<MediaDescriptorLocalization> localizations, string classicTakeType, string defaultAnatomicRegions)
        {
            if (string.IsNullOrWhiteSpace(logicalName))
            {
                throw new ArgumentException("A media descriptor needs a logical name.", nameof(logicalName));
            }

            var model = new MediaBaseDescriptorModel(new MediaBaseDescriptorDto
            {
                LogicalName = logicalName,
                Category = category,
                Classification = classification,
                IsXRay = isXRay,
                IsDisplayable = isDisplayable,
                ClassicTakeType = classicTakeType,
                DefaultAnatomicRegions = defaultAnatomicRegions,
                Localizations = new List<MediaBaseDescriptorLocalizationDto>(),
            });

            foreach (var localization in localizations ?? new List<MediaDescriptorLocalization>())
            {
                if (localization?.Culture != null)
                {
                    model.AddOrUpdateCulture(localization);
                }
            }

            return model;
        }

        /// <summary>
        /// Stores the descriptor. One of another kind is stored as a record of its values, over the stored record
        /// of its logical name if there is one.
        /// </summary>
        public void SaveMediaBaseDescriptorModel(IMediaBaseDescriptorModel descriptor)
        {
            if (descriptor == null) throw new ArgumentNullException(nameof(descriptor));
            if (string.IsNullOrWhiteSpace(descriptor.LogicalName))
            {
                throw new ArgumentException("A media descriptor needs a logical name.", nameof(descriptor));
            }

            var model = descriptor as MediaBaseDescriptorModel ?? CopyOf(descriptor);
            if (model.Dto.Key == 0)
            {
                // A new descriptor of a name already stored is stored over the stored record, keeping its
                // localization records.
                var stored = _dataService.GetByLogicalName(model.LogicalName);
                if (stored != null)
                {
                    model = Merge(model, stored);
                }
            }

            var saved = _dataService.Save(model.Dto) ?? model.Dto;
            if (saved.Key != 0)
            {
                model.Dto.Key = saved.Key;
            }

            _known[model.LogicalName] = model;
        }

        public void UpdateIcon(string logicalName, byte[] iconData)
        {
            if (iconData == null) throw new ArgumentNullException(nameof(iconData));

            var model = TryGetModel(logicalName)
                        ?? throw new KeyNotFoundException($"No media descriptor has the logical name '{logicalName}'.");
            var chunkService = _chunkService();

            var iconPath = model.Dto.IconPath;
            if (string.IsNullOrEmpty(iconPath))
            {
                iconPath = chunkService.GetVirtualPath(model.Dto) + IconExtension;
            }

            chunkService.Save(iconPath, iconData);

            if (!string.Equals(model.Dto.IconPath, iconPath, StringComparison.Ordinal))
            {
                model.Dto.IconPath = iconPath;
                SaveMediaBaseDescriptorModel(model);
            }
        }

        /// <summary>
        /// One icon is stored per descriptor; it serves both sizes.
        /// </summary>
        public byte[] TryGetIconData(IMediaBaseDescriptorModel descriptor, bool big)
        {
            if (descriptor == null)
            {
                return null;
            }

            var model = descriptor as MediaBaseDescriptorModel ?? TryGetModel(descriptor.LogicalName);
            var iconPath = model?.Dto.IconPath;
            if (string.IsNullOrEmpty(iconPath))
            {
                return null;
            }

            var chunkService = _chunkService();
            if (!chunkService.Exists(iconPath))
            {
                return null;
            }

            using (var stream = chunkService.Load(iconPath))
            {
                if (stream == null)
                {
                    return null;
                }

                using (var buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    return buffer.ToArray();
                }
            }
        }

        private MediaBaseDescriptorModel TryGetModel(string logicalName)
        {
            if (string.IsNullOrEmpty(logicalName))
            {
                return null;
            }

            if (_known.TryGetValue(logicalName, out var known))
            {
                return known;
            }

            var dto = _dataService.GetByLogicalName(logicalName);
            if (dto == null || dto.IsDeleted)
            {
                return null;
            }

            return _known.GetOrAdd(logicalName, new MediaBaseDescriptorModel(dto));
        }

        private static MediaBaseDescriptorModel CopyOf(IMediaBaseDescriptorModel descriptor)
        {
            var model = new MediaBaseDescriptorModel(new MediaBaseDescriptorDto
            {
                LogicalName = descriptor.LogicalName,
                Category = descriptor.Category,
                Classification = descriptor.Classification,
                IsXRay = descriptor.IsXRay,
                IsDisplayable = descriptor.IsDisplayable,
                ClassicTakeType = descriptor.ClassicTakeType,
                Localizations = new List<MediaBaseDescriptorLocalizationDto>(),
            });

            foreach (var localization in descriptor.DescriptorLocalizations?.Values ?? Enumerable.Empty<MediaDescriptorLocalization>())
            {
                if (localization?.Culture != null)
                {
                    model.AddOrUpdateCulture(localization);
                }
            }

            return model;
        }

        /// <summary>
        /// The stored record with the descriptor's values and cultures; what the descriptor leaves empty (anatomic
        /// regions, icon) stays as stored.
        /// </summary>
        private static MediaBaseDescriptorModel Merge(MediaBaseDescriptorModel model, MediaBaseDescriptorDto stored)
        {
            stored.Category = model.Dto.Category;
            stored.Classification = model.Dto.Classification;
            stored.IsXRay = model.Dto.IsXRay;
            stored.IsDisplayable = model.Dto.IsDisplayable;
            stored.ClassicTakeType = model.Dto.ClassicTakeType;
            stored.DefaultAnatomicRegions = model.Dto.DefaultAnatomicRegions ?? stored.DefaultAnatomicRegions;
            stored.IconPath = model.Dto.IconPath ?? stored.IconPath;
            stored.IsDeleted = false;
            stored.DeletionDate = null;

            var merged = new MediaBaseDescriptorModel(stored);
            foreach (var localization in model.DescriptorLocalizations.Values)
            {
                merged.AddOrUpdateCulture(localization);
            }

            return merged;
        }
    }

    /// <summary>
    /// Registers the one media descriptor manager of the station.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service, RestRole.PreviewImageGen)]
    public class DescriptorManagerBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // Built on first resolve, when the data service clients are registered; the chunk service is
            // resolved only when an icon is read or written.
            container.Fluent(config =>
            {
                config
                    .Register<IMediaBaseDescriptorManager>(() => new DescriptorManager(
                        container.Resolve<IMediaBaseDescriptorDataService>(),
                        () => container.Resolve<IChunkService>()))
                    .Singleton();
            });
        }
    }
}
