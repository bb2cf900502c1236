/*
 * Creates or updates a media descriptor from a MediaDescriptorConfiguration, keyed by its logical
 * name, and returns a summary that carries that name. A null configuration fails the assertion
 * before any manager call is made. A missing descriptor is created with all the configured values,
 * while an existing one is only given the configured localizations. Either way the descriptor is
 * saved before the optional icon update, which addresses the descriptor by logical name.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Api.Common.V2.Media;
using VelnoLin.Tools.Extensions.Media;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class MediaDescriptorRegistrar : IMediaDescriptorRegistrar
	{
		private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

		public MediaDescriptorRegistrar(IMediaBaseDescriptorManager mediaBaseDescriptorManager)
		{
			_mediaBaseDescriptorManager = mediaBaseDescriptorManager;
		}

		public IMediaDescriptorSummary RegisterOrUpdateMediaDescriptor(MediaDescriptorConfiguration mediaDescriptorConfiguration)
		{
			Assertion.NotNull(mediaDescriptorConfiguration, () => mediaDescriptorConfiguration);

			return new MediaDescriptorSummary(RegisterOrUpdateDescriptor(mediaDescriptorConfiguration));
		}

		private IMediaBaseDescriptorModel RegisterOrUpdateDescriptor(MediaDescriptorConfiguration mediaDescriptorConfiguration)
		{
            // The lookup by logical name decides between creating and updating; a null result
            // means no descriptor with that name exists yet.
            var descriptor = _mediaBaseDescriptorManager.TryGetByLogicalName(mediaDescriptorConfiguration.LogicalName);

			if(descriptor == null)
            {
                descriptor = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(mediaDescriptorConfiguration.LogicalName, mediaDescriptorConfiguration.MediaCategory.ToOws(), mediaDescriptorConfiguration.MediaClassification.ToOws(), mediaDescriptorConfiguration.IsXray, true,
                    mediaDescriptorConfiguration.DescriptorLocalizations.Select(descriptorLocalizationConfiguration =>
                    {
                        return new MediaDescriptorLocalization(descriptorLocalizationConfiguration.Culture, descriptorLocalizationConfiguration.ShortName, descriptorLocalizationConfiguration.VerboseName);
                    }).ToList(), mediaDescriptorConfiguration.ClassicTakeType, mediaDescriptorConfiguration.AnatomicRegions);
            }
			else
            {
                (descriptor as VelnoLin.Business.Model.MediaBaseDescriptor.MediaBaseDescriptorModel)?.ClearCultures();
                // On the update path only the localizations are applied. Category, classification,
                // the X-ray flag, take type and anatomic regions from the configuration are not
                // passed to the existing descriptor.
                foreach (var localization in mediaDescriptorConfiguration.DescriptorLocalizations)
                {
					descriptor.AddOrUpdateCulture(new MediaDescriptorLocalization(localization.Culture, localization.ShortName, localization.VerboseName));
				}
			}
			_mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(descriptor);

			if(mediaDescriptorConfiguration.IconResourceKey != null)
            {
				// The icon key must be an absolute URI, otherwise the Uri constructor throws. The
				// image is loaded as a BitmapImage and stored as PNG bytes. A null key leaves the
				// icon untouched.
				_mediaBaseDescriptorManager.UpdateIcon(mediaDescriptorConfiguration.LogicalName, new BitmapImage(new Uri(mediaDescriptorConfiguration.IconResourceKey, UriKind.Absolute)).ToPngStream().ToArray());
			}

			return descriptor;
        }
	}
}
