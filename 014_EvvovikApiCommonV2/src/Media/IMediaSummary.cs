using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// This summary provides basic media information.
    /// </summary>
    public interface IMediaSummary
    {
        /// <summary>
        /// The guid of the media object.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// The name of the media object.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Returns if the media is an initial recording.
        /// </summary>
        bool IsInitial { get; }

        /// <summary>
        /// The logical name of the media descriptor.
        /// </summary>
        string DescriptorLogicalName { get; }

        /// <summary>
        /// Returns the anatomic regions.
        /// </summary>
        IEnumerable<string> AnatomicRegions { get; }

        /// <summary>
        /// The guid of the patient.
        /// </summary>
        Guid PatientGuid { get; }

        /// <summary>
        /// The creation timestamp of the media object.
        /// </summary>
        DateTime AcquisitionOrImportTimeStamp { get; }
    }
}
