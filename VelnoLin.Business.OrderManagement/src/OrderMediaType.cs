using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.OrderManagement
{
    /// <summary>
    /// The kind of media of a stored order: the descriptor record stored with the order, read as a
    /// <see cref="MediaBaseDescriptorModel"/> that keeps that record, so the order is stored again with the same descriptor.
    /// </summary>
    internal static class OrderMediaType
    {
        /// <summary>
        /// The descriptor record of a kind of media: the one kept by an order's own media type, else a
        /// record of the descriptor's values (the data layer finds the stored descriptor by its logical name).
        /// </summary>
        public static MediaBaseDescriptorDto ToDto(IMediaBaseDescriptorModel descriptor)
        {
            if (descriptor == null)
            {
                return null;
            }

            if (descriptor is MediaBaseDescriptorModel model)
            {
                return model.Dto;
            }

            var dto = new MediaBaseDescriptorDto
            {
                LogicalName = descriptor.LogicalName,
                Category = descriptor.Category,
                Classification = descriptor.Classification,
                IsXRay = descriptor.IsXRay,
                IsDisplayable = descriptor.IsDisplayable,
                ClassicTakeType = descriptor.ClassicTakeType
            };
            dto.Localizations = (descriptor.DescriptorLocalizations ?? new Dictionary<string, MediaDescriptorLocalization>())
                .Values
                .Where(localization => localization?.Culture != null)
                .Select(localization => new MediaBaseDescriptorLocalizationDto
                {
                    MediaDescriptor = dto,
                    CultureCode = localization.Culture.Name,
                    ShortName = localization.ShortName,
                    VerboseName = localization.VerboseName
                })
                .ToList();
            return dto;
        }
    }
}
