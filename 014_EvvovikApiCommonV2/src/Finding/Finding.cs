using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Finding
{
    /// <summary>
    /// A finding represents a claim about something at a certain time.
    /// </summary>
    public class Finding
    {
        /// <summary>
        /// Initializes a finding summary.
        /// </summary>
        /// <param name="guid">The guid of the finding.</param>
        /// <param name="responsibleDoctor">The doctor who is responsible for this finding.</param>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="creationTimeStamp">The creation timestamp.</param>
        /// <param name="position">The position inside the volume.</param>
        /// <param name="anatomicRegions">The anatomic region(s).</param>
        public Finding(
            Guid guid,
            IUserSummary responsibleDoctor,
            string title,
            string description,
            DateTime creationTimeStamp,
            Point3D? position,
            IEnumerable<string> anatomicRegions)
        {
            // Every value except Position is read-only. Position can be reassigned later, and null
            // means the finding has no place in the volume.
            Guid = guid;
            ResponsibleDoctor = responsibleDoctor;
            Title = title;
            Description = description;
            CreationTimeStamp = creationTimeStamp;
            Position = position;
            // The regions sequence is kept by reference rather than copied, so later changes to
            // the source collection show through this property.
            AnatomicRegions = anatomicRegions;
        }

        /// <summary>
        /// The guid.
        /// </summary>
        public Guid Guid { get; }

        /// <summary>
        /// The doctor who is responsible for this finding.
        /// </summary>
        public IUserSummary ResponsibleDoctor { get; }

        /// <summary>
        /// The title.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// The description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// The time of creation.
        /// </summary>
        public DateTime CreationTimeStamp { get; }

        /// <summary>
        /// The position in the volume.
        /// </summary>
        public Point3D? Position { get; set; }

        /// <summary>
        /// The anatomic regions.
        /// </summary>
        public IEnumerable<string> AnatomicRegions { get; }
    }
}
