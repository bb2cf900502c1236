using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.Model.MediaBaseDescriptor
{
    /// <summary>
    /// A media descriptor over its record: the values are the record's, and a culture added or updated here is
    /// written into the record's localizations, so saving the descriptor stores it.
    /// </summary>
    public sealed class MediaBaseDescriptorModel : IMediaBaseDescriptorModel
    {
        private readonly Dictionary<string, MediaDescriptorLocalization> _localizations = new Dictionary<string, MediaDescriptorLocalization>();

        public MediaBaseDescriptorModel(MediaBaseDescriptorDto dto)
        {
            Dto = dto ?? throw new ArgumentNullException(nameof(dto));
            if (Dto.Localizations == null)
            {
                Dto.Localizations = new List<MediaBaseDescriptorLocalizationDto>();
            }

            foreach (var localization in Dto.Localizations)
            {
                if (localization == null || localization.IsDeleted || string.IsNullOrEmpty(localization.CultureCode))
                {
                    continue;
                }

                CultureInfo culture;
                try
                {
                    culture = CultureInfo.GetCultureInfo(localization.CultureCode);
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }

                _localizations[culture.Name] = new MediaDescriptorLocalization(culture, localization.ShortName, localization.VerboseName);
            }
        }

        /// <summary>
        /// The record the descriptor is stored as.
        /// </summary>
        public MediaBaseDescriptorDto Dto { get; }

        public string LogicalName => Dto.LogicalName;

        public MediaCategory Category => Dto.Category;

        public MediaClassification Classification => Dto.Classification;

        public bool IsXRay => Dto.IsXRay;

        public bool IsDisplayable => Dto.IsDisplayable;

        public string ClassicTakeType => Dto.ClassicTakeType;

        public string DefaultAnatomicRegions => Dto.DefaultAnatomicRegions;

        public IReadOnlyDictionary<string, MediaDescriptorLocalization> DescriptorLocalizations => _localizations;

        public void AddOrUpdateCulture(MediaDescriptorLocalization localization)
        {
            if (localization == null) throw new ArgumentNullException(nameof(localization));
            if (localization.Culture == null) throw new ArgumentException("The localization has no culture.", nameof(localization));

            _localizations[localization.Culture.Name] = localization;

            var record = Dto.Localizations.FirstOrDefault(item => item != null && !item.IsDeleted
                && string.Equals(item.CultureCode, localization.Culture.Name, StringComparison.OrdinalIgnoreCase));
            if (record == null)
            {
                record = new MediaBaseDescriptorLocalizationDto { MediaDescriptor = Dto, CultureCode = localization.Culture.Name };
                Dto.Localizations.Add(record);
            }

            record.ShortName = localization.ShortName;
            record.VerboseName = localization.VerboseName;
        }

        /// <summary>
        /// Drops all localized names; the stored records are marked deleted.
        /// </summary>
        public void ClearCultures()
        {
            _localizations.Clear();
            foreach (var record in Dto.Localizations.Where(item => item != null))
            {
                record.IsDeleted = true;
            }
        }
    }
}
