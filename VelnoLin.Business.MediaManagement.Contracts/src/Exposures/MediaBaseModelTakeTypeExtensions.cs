using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Exposures
{
    /// <summary>
    /// The classic take type of an exposure (type and regio, e.g. "XI36").
    /// </summary>
    public static class MediaBaseModelTakeTypeExtensions
    {
        /// <summary>
        /// The effective classic take type of the medium: its effective type ("XI", "XP", ...),
        /// followed by its effective regio when <paramref name="includeRegion"/> is set. Parts are
        /// sanitized (see <see cref="ClassicTakeTypeHelper.SanitizeTakeTypePart"/>); a medium without a
        /// type gives an empty string.
        /// </summary>
        public static string GetEffectiveClassicTakeType(this IMediaBaseModel mediaBaseModel, bool includeRegion)
        {
            var type = ClassicTakeTypeHelper.SanitizeTakeTypePart(mediaBaseModel?.EffectiveTakeType);
            if (type == null)
                return string.Empty;

            if (!includeRegion)
                return type;

            return type + (ClassicTakeTypeHelper.SanitizeTakeTypePart(mediaBaseModel.EffectiveRegion) ?? string.Empty);
        }
    }
}
