using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Exposure.Client.Viewsets
{
    /// <summary>
    /// The descriptor changes of the viewset editor with their <c>executeRecursive</c> choice. The
    /// descriptor contract changes the one descriptor only, so only the non-recursive change
    /// (false, the one the editor makes) is available; a recursive one throws.
    /// </summary>
    internal static class MediaBaseDescriptorExtensions
    {
        public static IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(this IMediaBaseDescriptorManager mediaBaseDescriptorManager, string logicalName,
            MediaCategory category, MediaClassification classification, bool isXRay, bool isDisplayable, IList<MediaDescriptorLocalization> localizations,
            string classicTakeType, string defaultAnatomicRegions, bool executeRecursive)
        {
            EnsureNotRecursive(executeRecursive);
            return mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(logicalName, category, classification, isXRay, isDisplayable, localizations,
                classicTakeType, defaultAnatomicRegions);
        }

        public static void AddOrUpdateCulture(this IMediaBaseDescriptorModel descriptor, MediaDescriptorLocalization localization, bool executeRecursive)
        {
            EnsureNotRecursive(executeRecursive);
            descriptor.AddOrUpdateCulture(localization);
        }

        private static void EnsureNotRecursive(bool executeRecursive)
        {
            if (executeRecursive)
            {
                throw new NotSupportedException("Descriptors are changed one at a time; a recursive change is not supported.");
            }
        }
    }
}
