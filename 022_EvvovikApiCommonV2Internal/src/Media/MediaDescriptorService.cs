/*
 * Reads media descriptors from the data service and maps them to API objects. GetDescriptors
 * returns one summary per stored descriptor. GetDescriptorConfiguration looks up one descriptor by
 * the summary's logical name and rebuilds its full configuration, including localizations.
 */
using VelnoLin.Data.MediaManagement.Contracts;
using Evvovik.Api.Common.V2.Media;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class MediaDescriptorService : IMediaDescriptorService
	{
		private readonly IMediaBaseDescriptorDataService _owsDescriptorService;

		public MediaDescriptorService(IMediaBaseDescriptorDataService owsDescriptorService)
		{
			_owsDescriptorService = owsDescriptorService;
		}

		public IReadOnlyCollection<IMediaDescriptorSummary> GetDescriptors()
		{
			// ToList materialises the result, so the returned collection is fixed at call time and
			// does not query the service again.
			return _owsDescriptorService.GetAll().Select(mediaBaseDescriptorDto =>
			{
				return new MediaDescriptorSummary(mediaBaseDescriptorDto);
			}).ToList();
		}

		public MediaDescriptorConfiguration GetDescriptorConfiguration(IMediaDescriptorSummary mediaDescriptorSummary)
		{
			var descriptor = _owsDescriptorService.GetByLogicalName(mediaDescriptorSummary.LogicalName);

			// Each culture code is resolved with CultureInfo.GetCultureInfo, which throws
			// CultureNotFoundException for an unrecognised code. This deferred Select only runs at
			// the ToArray call below.
			IEnumerable<DescriptorLocalizationConfiguration> localizations = descriptor.Localizations.Select(mediaBaseDescriptorLocalizationDto =>
			{
				return new DescriptorLocalizationConfiguration(CultureInfo.GetCultureInfo(mediaBaseDescriptorLocalizationDto.CultureCode), mediaBaseDescriptorLocalizationDto.ShortName, mediaBaseDescriptorLocalizationDto.VerboseName);
			});

			return new MediaDescriptorConfiguration(descriptor.LogicalName, descriptor.Category.ToApi(), descriptor.Classification.ToApi(), descriptor.IsXRay, descriptor.ClassicTakeType, descriptor.DefaultAnatomicRegions, descriptor.IconPath, localizations.ToArray());
		}
	}
}
