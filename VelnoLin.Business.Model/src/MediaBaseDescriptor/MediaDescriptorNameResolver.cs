using System;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.Model.MediaBaseDescriptor
{
    /// <summary>
    /// Takes a descriptor's short name from its localizations: that of the culture, else of the
    /// culture's parents (de-AT, then de), else the English one, else the first one held (by culture
    /// name); a descriptor without any named localization is called by its logical name.
    /// </summary>
    public class MediaDescriptorNameResolver : IMediaDescriptorNameResolver
    {
        private const string FallbackCultureName = "en";

        public string ShortName(IMediaBaseDescriptorModel descriptor, CultureInfo culture = null)
        {
            if (descriptor == null)
            {
                return string.Empty;
            }

            var localizations = descriptor.DescriptorLocalizations;
            if (localizations != null && localizations.Count > 0)
            {
                for (var current = culture ?? CultureInfo.CurrentUICulture; current != null; current = current.Parent)
                {
                    if (TryGetShortName(descriptor, current.Name, out var name))
                    {
                        return name;
                    }

                    if (string.IsNullOrEmpty(current.Name))
                    {
                        break;
                    }
                }

                if (TryGetShortName(descriptor, FallbackCultureName, out var fallback))
                {
                    return fallback;
                }

                var first = localizations
                    .OrderBy(pair => pair.Key, StringComparer.OrdinalIgnoreCase)
                    .Select(pair => pair.Value?.ShortName)
                    .FirstOrDefault(shortName => !string.IsNullOrEmpty(shortName));
                if (first != null)
                {
                    return first;
                }
            }

            return descriptor.LogicalName ?? string.Empty;
        }

        private static bool TryGetShortName(IMediaBaseDescriptorModel descriptor, string cultureName, out string shortName)
        {
            shortName = null;
            if (cultureName == null)
            {
                return false;
            }

            var localization = descriptor.DescriptorLocalizations
                .FirstOrDefault(pair => string.Equals(pair.Key, cultureName, StringComparison.OrdinalIgnoreCase)).Value;
            shortName = localization?.ShortName;
            return !string.IsNullOrEmpty(shortName);
        }
    }

    /// <summary>
    /// Registers the one media descriptor name resolver of the application.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business)]
    public class MediaDescriptorNameResolverBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IMediaDescriptorNameResolver, MediaDescriptorNameResolver>();
        }
    }
}
