using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// Describes a kind of media (its logical name, category, classification and localized names).
    /// </summary>
    public interface IMediaBaseDescriptorModel
    {
        string LogicalName { get; }

        MediaCategory Category { get; }

        MediaClassification Classification { get; }

        bool IsXRay { get; }

        bool IsDisplayable { get; }

        /// <summary>
        /// The take type of the former program generation, or null.
        /// </summary>
        string ClassicTakeType { get; }

        /// <summary>
        /// The anatomic regions a medium of this kind has when none are set on it, or null.
        /// </summary>
        string DefaultAnatomicRegions { get; }

        /// <summary>
        /// The localized names, keyed by culture name.
        /// </summary>
        IReadOnlyDictionary<string, MediaDescriptorLocalization> DescriptorLocalizations { get; }

        /// <summary>
        /// Adds the names for the localization's culture, or replaces those already held.
        /// </summary>
        void AddOrUpdateCulture(MediaDescriptorLocalization localization);
    }
}
