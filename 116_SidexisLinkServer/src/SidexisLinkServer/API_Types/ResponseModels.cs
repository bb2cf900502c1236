/*
 * Reply models serialized back to clients, where each reply carries a Status with a numeric code
 * and a message next to its payload. The mapper fills MediaInfo, Patient, Finding, Doctor and
 * MediaDescriptor from the V4 types. In the list replies, OverallCount counts all matches, while
 * the list holds one page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SidexisLinkServer.API_Types
{
    public class Doctor
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class Finding
    {
        public string Title { get; set; }
        public string[] AnatomicRegions { get; set; }
        public DateTime CreationTimeStamp { get; set; }
    }

    public class Get2DImageResponse
    {
        public Status Status { get; set; }
        public string Uri { get; set; }
    }

    public class GetMediaInfoListResponse
    {
        public Status Status { get; set; }
        public int OverallCount { get; set; }
        public List<MediaInfo> MediaInfos { get; set; }
    }

    public class GetPatientListResponse
    {
        public Status Status { get; set; }
        public int OverallCount { get; set; }
        public Patient[] Patients { get; set; }
    }

    public class GetVersionResponse
    {
        public Status Status { get; set; }
        public string Version { get; set; }
    }

    public class MediaDescriptor
    {
        /// <summary>
        /// Set by the mapper to the masked name from LogicalNames rather than the raw source value.
        /// </summary>
        public string LogicalName { get; set; }
        public string ClassicTakeType { get; set; }
    }

    public class MediaInfo
    {
        /// <summary>
        /// Source Id and ContainerHash joined with an underscore by the mapper.
        /// </summary>
        public string Id { get; set; }
        public int ImageNumber { get; set; }
        public string Name { get; set; }
        public DateTime CreationTimeStamp { get; set; }
        public MediaDescriptor Descriptor { get; set; }
        public string ViewsetOverview { get; set; }
        /// <summary>
        /// Starts as an empty list, so it serializes as [] rather than null when nothing adds
        /// members.
        /// </summary>
        public List<string> ViewsetMembers { get; set; } = new List<string>();
        public bool IsXRay { get; set; }
        public string[] AnatomicRegions { get; set; }
        public Finding[] Findings { get; set; }
        /// <summary>
        /// Null unless previews were requested.
        /// </summary>
        public string PreviewUri { get; set; }
    }

    public class Patient
    {
        /// <summary>
        /// The source Id formatted with "D".
        /// </summary>
        public string Id { get; set; }
        public string CardId { get; set; }
        public bool IsReadOnly { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Sex { get; set; }
        /// <summary>
        /// Nullable, unlike EntryDate, so a missing birth date stays null.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        public DateTime EntryDate { get; set; }
        public string InsuranceNumber { get; set; }
        public DateTime? LastMediaDate { get; set; }
        public string Birthplace { get; set; }
        public Doctor AttendingDoctor { get; set; }
    }

    public class Status
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }

    public class StatusResponse
    {
        public Status Status { get; set; }
    }
}
