using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// A media share to create: the share, the NTFS rights on its folder, the share rights and the share description.
    /// </summary>
    public class SetupMediaShareItem
    {
        public SetupMediaShareItem(MediaShare mediaShare, IList<ShareCredentialDescriptor> ntfsCredentialDescriptors,
            IList<ShareCredentialDescriptor> netCredentialDescriptors, string shareComment)
        {
            MediaShare = mediaShare ?? throw new ArgumentNullException(nameof(mediaShare));
            NtfsCredentialDescriptors = ntfsCredentialDescriptors ?? new List<ShareCredentialDescriptor>();
            NetCredentialDescriptors = netCredentialDescriptors ?? new List<ShareCredentialDescriptor>();
            Description = shareComment;
        }

        public MediaShare MediaShare { get; }

        public IList<ShareCredentialDescriptor> NtfsCredentialDescriptors { get; }

        public IList<ShareCredentialDescriptor> NetCredentialDescriptors { get; }

        public string Description { get; }
    }
}
