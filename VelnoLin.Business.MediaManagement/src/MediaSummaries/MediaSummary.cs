using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// The stored summary of one media node, read from its record. Besides the summary it keeps the
    /// node's place in its media tree (parent and root) and whether the node is stored completely,
    /// which the summary sets and the container builder read.
    /// </summary>
    public class MediaSummary : IMediaSummary, IMediaSummaryOutsourcing
    {
        public MediaSummary(Guid guid, int id, string name, IMediaBaseDescriptorModel mediaDescriptor, Guid? parentGuid, Guid rootGuid, bool isStateComplete)
        {
            Guid = guid;
            Id = id;
            Name = name;
            MediaDescriptor = mediaDescriptor;
            ParentGuid = parentGuid;
            RootGuid = rootGuid;
            IsStateComplete = isStateComplete;
            AnatomicRegions = new string[0];
        }

        public Guid Guid { get; }

        public int Id { get; }

        public string Name { get; }

        public string Hash { get; set; }

        public IMediaBaseDescriptorModel MediaDescriptor { get; }

        public Guid? PatientGuid { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateUpdated { get; set; }

        public IEnumerable<string> AnatomicRegions { get; set; }

        public bool IsOutsourced { get; set; }

        public MediaOutsourcingInfo OutsourcingInfo { get; set; }

        public bool? WasCreatedOnSite { get; set; }

        public string PreviewImagePath { get; set; }

        public bool IsHidden { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Whether the medium is an X-ray, as its descriptor says; false without descriptor.
        /// </summary>
        public bool IsXRay => MediaDescriptor != null && MediaDescriptor.IsXRay;

        public bool IsInitial { get; set; }

        public DateTime InsertionTimeStamp { get; set; }

        /// <summary>
        /// The node this medium was made from (its scan, volume or source image); null for a root.
        /// </summary>
        public Guid? ParentGuid { get; }

        /// <summary>
        /// The root node of the medium's tree (the medium itself for a root).
        /// </summary>
        public Guid RootGuid { get; }

        /// <summary>
        /// Whether all parts of the medium are stored (its import or acquisition has finished).
        /// </summary>
        public bool IsStateComplete { get; }

        public override string ToString() => $"{Name} ({Guid})";
    }
}
