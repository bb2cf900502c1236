/*
 * Carries one finding as plain settable properties with no logic, so every value passes through
 * unchanged.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class FindingImExport
    {
        /// <summary>
        /// Responsible doctor
        /// </summary>
        public Guid ResponsibleDoctor { get; set; }

        /// <summary>
        /// Associated media
        /// </summary>
        public Guid AssociatedMedia { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        /// <summary>
        /// Regions are kept as one string, and nothing here parses or checks them.
        /// </summary>
        public string AnatomicRegions { get; set; }
    }
}
