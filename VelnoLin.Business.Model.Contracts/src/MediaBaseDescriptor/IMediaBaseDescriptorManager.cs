using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// Creates, stores and finds the media descriptors.
    /// </summary>
    public interface IMediaBaseDescriptorManager
    {
        /// <summary>
        /// The descriptor of the logical name; throws if there is none.
        /// </summary>
        IMediaBaseDescriptorModel GetByLogicalName(string logicalName);

        /// <summary>
        /// The descriptor of the logical name, or null.
        /// </summary>
        IMediaBaseDescriptorModel TryGetByLogicalName(string logicalName);

        IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(string logicalName, MediaCategory category, MediaClassification classification,
            bool isXRay, bool isDisplayable, IList<MediaDescriptorLocalization> localizations, string classicTakeType, string defaultAnatomicRegions);

        void SaveMediaBaseDescriptorModel(IMediaBaseDescriptorModel descriptor);

        /// <summary>
        /// Stores the icon (PNG data) of the descriptor of the logical name.
        /// </summary>
        void UpdateIcon(string logicalName, byte[] iconData);

        /// <summary>
        /// The icon (PNG data) of the descriptor, or null; <paramref name="big"/> selects the big icon.
        /// </summary>
        byte[] TryGetIconData(IMediaBaseDescriptorModel descriptor, bool big);
    }
}
