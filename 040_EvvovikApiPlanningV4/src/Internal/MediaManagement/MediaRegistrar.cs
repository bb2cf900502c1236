using MediaBaseConfiguration = Evvovik.Api.Planning.V4.Configuration.MediaBaseConfiguration;
using IMediaContext = Evvovik.Api.Planning.V4.Runtime.AggregationContexts.IMediaContext;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Api.Planning.V4.Configuration;
using Evvovik.Api.Planning.V4.Runtime.AggregationContexts;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement;

/// <summary>
/// Keeps the registrations in memory in call order; lookups scan the whole list.
/// </summary>
internal class MediaRegistrar : IMediaRegistrar
{
    public MediaRegistrar(IOwsContainer container, IMediaContext mediaContext, IMediaBaseDescriptorManager mediaBaseDescriptorManager)
    {
        _container = container;
        _mediaContext = mediaContext;
        _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        _configurations = new List<Tuple<MediaDescriptorConfiguration, MediaBaseConfiguration>>();
    }

    public void RegisterMedia(MediaDescriptorConfiguration mediaDescriptorConfiguration, MediaBaseConfiguration mediaBaseConfiguration)
    {
        Assertion.NotNull(mediaDescriptorConfiguration, () => mediaDescriptorConfiguration);
        Assertion.NotNull(mediaBaseConfiguration, () => mediaBaseConfiguration);

        // Payload type and storage extension must each be unique across registrations; both are
        // checked before anything is written, so a rejected call leaves the descriptor manager and
        // container untouched.
        if (_configurations.Any(configTuple => configTuple.Item2.PayloadType == mediaBaseConfiguration.PayloadType))
            throw new Exception($"A media for the type '{mediaBaseConfiguration.PayloadType.FullName}' is already registered.");

        if (_configurations.Any(configTuple => configTuple.Item2.StorageFileExtension == mediaBaseConfiguration.StorageFileExtension))
            throw new Exception($"A media for the storage extension '{mediaBaseConfiguration.StorageFileExtension}' is already registered.");

        RegisterDescriptor(mediaDescriptorConfiguration);
        RegisterMediaBase(mediaDescriptorConfiguration, mediaBaseConfiguration);

        // Recorded last, so a registration that throws in the descriptor or container steps is not
        // listed, although the steps completed before the failure stay in effect.
        _configurations.Add(new Tuple<MediaDescriptorConfiguration, MediaBaseConfiguration>(mediaDescriptorConfiguration, mediaBaseConfiguration));
    }

    public Tuple<MediaDescriptorConfiguration, MediaBaseConfiguration> GetConfigurationFor(Type payloadType)
    {
        // Lookup matches the exact payload type; a base or derived type of a registered one is not
        // found and throws.
        var configuration = _configurations.FirstOrDefault(configTuple => configTuple.Item2.PayloadType == payloadType);
        if (configuration == null)
            throw new Exception($"Media of type {payloadType.Name} was not found in the media configuration.");

        return configuration;
    }

    private void RegisterDescriptor(MediaDescriptorConfiguration mediaDescriptorConfiguration)
    {
        var mediaBaseDescriptorModel = _mediaBaseDescriptorManager.TryGetByLogicalName(mediaDescriptorConfiguration.LogicalName);

        // An existing descriptor with this logical name is reused: its cultures are cleared and
        // replaced, so localizations absent from the new configuration do not survive.
        if (mediaBaseDescriptorModel is not null)
        {
            (mediaBaseDescriptorModel as VelnoLin.Business.Model.MediaBaseDescriptor.MediaBaseDescriptorModel)?.ClearCultures();

            foreach (var localizationConfiguration in mediaDescriptorConfiguration.DescriptorLocalizations)
                mediaBaseDescriptorModel.AddOrUpdateCulture(new MediaDescriptorLocalization(localizationConfiguration.Culture, localizationConfiguration.ShortName, localizationConfiguration.VerboseName));
        }
        else
            mediaBaseDescriptorModel = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(mediaDescriptorConfiguration.LogicalName, MediaCategory.Other, MediaClassification.Image, false, true, mediaDescriptorConfiguration.DescriptorLocalizations.Select(localizationConfiguration => new MediaDescriptorLocalization(localizationConfiguration.Culture, localizationConfiguration.ShortName, localizationConfiguration.VerboseName)).ToList(), null, string.Empty);

        _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(mediaBaseDescriptorModel);

        if (mediaDescriptorConfiguration.IconResourceKey != null)
        {
            // The icon key must be an absolute URI; a relative value throws here, after the
            // descriptor has already been saved and before the container registrations are made.
            var bitmap = new BitmapImage(new Uri(mediaDescriptorConfiguration.IconResourceKey, UriKind.Absolute));
            using var pngStream = bitmap.ToPngStream();
            _mediaBaseDescriptorManager.UpdateIcon(mediaDescriptorConfiguration.LogicalName, pngStream.ToArray());
        }
    }

    private void RegisterMediaBase(MediaDescriptorConfiguration mediaDescriptorConfiguration, MediaBaseConfiguration mediaBaseConfiguration)
    {
        // The model, loader and saver are all tied to the logical name, which links the stored
        // descriptor to the types resolved from the container.
        _container.RegisterType(typeof(IMediaBaseModel), typeof(WrappingMediaBaseModel), mediaDescriptorConfiguration.LogicalName);

        // The factory is not invoked now; each load calls it with the shared media context and
        // that load's info.
        var wrappingMediaLoader = new DummyMediaLoader(mediaDescriptorConfiguration.LogicalName, mediaLoadInfo => mediaBaseConfiguration.ModelFactory(_mediaContext, mediaLoadInfo));
        _container.Fluent(c => c.RegisterSingletonInstance(wrappingMediaLoader).AddToRoles<IMediaBaseModelLoader>());

        var wrappingMediaSaver = new DummyMediaSaver(mediaDescriptorConfiguration.LogicalName);
        _container.Fluent(c => c.RegisterSingletonInstance(wrappingMediaSaver).AddToRoles<IMediaBaseModelSaver>());
    }

    private readonly IOwsContainer _container;
    private readonly IMediaContext _mediaContext;
    private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
    private readonly List<Tuple<MediaDescriptorConfiguration, MediaBaseConfiguration>> _configurations;
}
