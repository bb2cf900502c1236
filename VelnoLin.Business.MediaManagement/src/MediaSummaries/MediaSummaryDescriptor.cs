using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// The descriptor of a media summary, read from the descriptor record stored with the medium.
    /// </summary>
    public sealed class MediaSummaryDescriptor : IMediaBaseDescriptorModel
    {
        private readonly Dictionary<string, MediaDescriptorLocalization> _localizations = new Dictionary<string, MediaDescriptorLocalization>();

        public MediaSummaryDescriptor(MediaBaseDescriptorDto dto)
        {
            if (dto == null) throw new ArgumentNullException(nameof(dto));

            LogicalName = dto.LogicalName;
            Category = dto.Category;
            Classification = dto.Classification;
            IsXRay = dto.IsXRay;
            IsDisplayable = dto.IsDisplayable;
            ClassicTakeType = dto.ClassicTakeType;
            DefaultAnatomicRegions = dto.DefaultAnatomicRegions;

            if (dto.Localizations == null) return;

            foreach (var localization in dto.Localizations)
            {
                if (localization == null || localization.IsDeleted || localization.CultureCode == null) continue;

                CultureInfo culture;
                try
                {
                    culture = CultureInfo.GetCultureInfo(localization.CultureCode);
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }

                AddOrUpdateCulture(new MediaDescriptorLocalization(culture, localization.ShortName, localization.VerboseName));
            }
        }

        public string LogicalName { get; }

        public MediaCategory Category { get; }

        public MediaClassification Classification { get; }

        public bool IsXRay { get; }

        public bool IsDisplayable { get; }

        public string ClassicTakeType { get; }

        public string DefaultAnatomicRegions { get; }

        public IReadOnlyDictionary<string, MediaDescriptorLocalization> DescriptorLocalizations => _localizations;

        public void AddOrUpdateCulture(MediaDescriptorLocalization localization)
        {
            if (localization == null) throw new ArgumentNullException(nameof(localization));
            if (localization.Culture == null) throw new ArgumentException("The localization has no culture.", nameof(localization));

            _localizations[localization.Culture.Name] = localization;
        }
    }
}
