using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// The stored summary of one media node (without loading the media itself).
    /// </summary>
    public interface IMediaSummary
    {
        Guid Guid { get; }

        int Id { get; }

        string Name { get; }

        string Hash { get; }

        IMediaBaseDescriptorModel MediaDescriptor { get; }

        /// <summary>
        /// Nullable, so a summary can exist without a patient guid.
        /// </summary>
        Guid? PatientGuid { get; }

        /// <summary>
        /// CreationTimeStamp, DateCreated, DateUpdated and InsertionTimeStamp are four separate
        /// times; one cannot stand in for another.
        /// </summary>
        DateTime CreationTimeStamp { get; }

        DateTime DateCreated { get; }

        DateTime DateUpdated { get; }

        IEnumerable<string> AnatomicRegions { get; }

        bool IsOutsourced { get; }

        bool? WasCreatedOnSite { get; }

        string PreviewImagePath { get; }

        bool IsHidden { get; }

        bool IsDeleted { get; }

        bool IsXRay { get; }

        bool IsInitial { get; }

        DateTime InsertionTimeStamp { get; }
    }
}
