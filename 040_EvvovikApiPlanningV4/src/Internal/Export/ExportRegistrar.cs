/*
 * Collects export registrations from an extension and hands them to the export infrastructure.
 * RegisterCustomExport only buffers custom export configurations; they become wrapping export
 * plugins later, when RegisterExportPlugins runs. RegisterImageExport takes effect at once: it
 * puts its configuration into the container and registers a wrapping image export provider. Image
 * export may be registered once per instance, and a second call throws.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.Planning.V4.Configuration;
using Evvovik.Api.Planning.V4.Contracts.Export;
using Evvovik.Api.Planning.V4.Internal.Export.Custom;
using Evvovik.Api.Planning.V4.Internal.Export.ImageExport;
using Evvovik.Api.Planning.V4.Internal.Framework;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using System;
using CustomExportConfiguration = Evvovik.Api.Planning.V4.Contracts.Export.CustomExportConfiguration;

namespace Evvovik.Api.Planning.V4.Internal.Export
{
    internal class ExportRegistrar : IExportRegistrar
    {
        private readonly IOwsContainer _container;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly Func<WrappingImageExportProvider> _wrappingImageExportProviderFactory;
        private readonly IImageViewExportProviderRegistrar _imageViewExportProviderRegistrar;
        /// <summary>
        /// Starts false and is set to true by the first RegisterImageExport, so a second call fails
        /// in AssertCalledOnce.
        /// </summary>
        private bool _isImageExportRegistered;

        /// <summary>
        /// RegisterCustomExport fills this list in call order and RegisterExportPlugins reads it;
        /// duplicates are kept.
        /// </summary>
        private readonly List<CustomExportConfiguration> _exportPlugins = new List<CustomExportConfiguration>();

        public ExportRegistrar(IOwsContainer container, IExportPluginsFactory exportPluginsFactory, Func<WrappingImageExportProvider> wrappingImageExportProviderFactory, IImageViewExportProviderRegistrar imageViewExportProviderRegistrar)
        {
            _container = container;
            _exportPluginsFactory = exportPluginsFactory;
            _wrappingImageExportProviderFactory = wrappingImageExportProviderFactory;
            _imageViewExportProviderRegistrar = imageViewExportProviderRegistrar;
        }

        public void RegisterCustomExport(CustomExportConfiguration customExportConfiguration)
        {
            Assertion.NotNull(customExportConfiguration, () => customExportConfiguration);
            _exportPlugins.Add(customExportConfiguration);
        }

        public void RegisterImageExport(ImageExportConfiguration imageExportConfiguration)
        {
            Assertion.NotNull(imageExportConfiguration, () => imageExportConfiguration);
            // On the first call the flag is false, so AssertCalledOnce returns true and it is
            // stored; any later call throws before the container is touched.
            _isImageExportRegistered = _isImageExportRegistered.AssertCalledOnce(nameof(RegisterImageExport));

            _container.RegisterSingletonInstance(imageExportConfiguration); // If Image Export common dialog is used also in api plugins, it need the same instance within the container.
            var wrappingImageExportProvider = _wrappingImageExportProviderFactory();
            _imageViewExportProviderRegistrar.RegisterProvider(wrappingImageExportProvider);
        }

        public void RegisterExportPlugins()
        {
            // Each call walks the whole list, so calling this twice registers every entry again.
            foreach (var wrapperExportConfiguration in _exportPlugins)
            {
                // Each plugin's initializer captures its own configuration, passes it to
                // WrappingExportPlugin.Initialize, and is registered under that configuration's
                // Name.
                var configCopy = wrapperExportConfiguration;

                _exportPluginsFactory.RegisterExportPlugin<WrappingExportPlugin>(
                    wrapperExportConfiguration.Name, wrappingExportPlugin => wrappingExportPlugin.Initialize(configCopy));
            }
        }
    }
}
