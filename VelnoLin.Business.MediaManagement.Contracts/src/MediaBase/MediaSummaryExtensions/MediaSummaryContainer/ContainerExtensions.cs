using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    /// <summary>
    /// Whether the medium of a media summary container can be loaded (opened) now.
    /// </summary>
    public sealed class LoadCapabilityInfo
    {
        public LoadCapabilityInfo(bool isLoadable)
            : this(isLoadable, true)
        {
        }

        public LoadCapabilityInfo(bool isLoadable, bool mediaRegistrationAvailable)
        {
            IsLoadable = isLoadable;
            MediaRegistrationAvailable = mediaRegistrationAvailable;
        }

        public bool IsLoadable { get; }

        /// <summary>
        /// Whether the medium's type is registered (its media descriptor is known), so that the
        /// program has a viewer for it.
        /// </summary>
        public bool MediaRegistrationAvailable { get; }
    }

    /// <summary>
    /// What can be done with the medium behind a media summary container.
    /// </summary>
    public static class ContainerExtensions
    {
        /// <summary>
        /// A medium is loadable while it is neither deleted nor outsourced (moved out of the media
        /// storage); a container without summary is not loadable. The media registration is
        /// available when the summary names its media descriptor.
        /// </summary>
        public static LoadCapabilityInfo GetLoadCapabilityInfo(this IMediaSummaryContainer mediaSummaryContainer)
        {
            if (mediaSummaryContainer == null) throw new ArgumentNullException(nameof(mediaSummaryContainer));

            IMediaSummary info = mediaSummaryContainer.Info;
            return new LoadCapabilityInfo(info != null && !info.IsDeleted && !info.IsOutsourced, info?.MediaDescriptor != null);
        }
    }
}
