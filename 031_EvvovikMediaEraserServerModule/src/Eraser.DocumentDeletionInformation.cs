namespace Evvovik.MediaEraser.ServerModule
{
    using System;

    using VelnoLin.Data.Dto;

    /// <summary>
    /// Contains some deletion relevant information that is needed by some internal methods.
    /// </summary>
    internal sealed class DocumentDeletionInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentDeletionInformation"/> class.
        /// </summary>
        /// <param name="pdataPath">The path to the PData directory.</param>
        /// <param name="isRescueExportEnabled">A flag which indicates whether the rescure export shall be performed or not.</param>
        /// <param name="rescueExportPath">The path to the rescue export directory.</param>
        /// <param name="deletePatient">A <see cref="bool"/> value that indicates whether the patient shall and can be deleted or not.</param>
        /// <param name="patient">A <see cref="PatientDto"/> which shall be deleted. Specify null, if no patient is available.</param>
        /// <param name="deletionDate">If specified and if no patient needs to be deleted, then this parameter specifies the <see cref="DateTime"/> 
        /// that is used as base for retrieving the configured grace time period.</param>
        public DocumentDeletionInformation(
            string pdataPath,
            bool isRescueExportEnabled,
            string rescueExportPath,
            bool deletePatient,
            PatientDto patient,
            DateTime deletionDate)
        {
            // Every value is stored as given; a null patient and empty paths are accepted here and
            // are checked, if at all, by the code that reads them.
            this.PDataPath = pdataPath;
            this.IsRescueExportEnabled = isRescueExportEnabled;
            this.RescueExportPath = rescueExportPath;
            // Callers pair false with a null patient for the shared base instance, and true with a
            // concrete patient for each per-patient copy.
            this.DeletePatient = deletePatient;
            this.Patient = patient;
            // Always stored, even when no patient is set, because the grace period lookup depends
            // on it.
            this.DeletionDate = deletionDate;
        }

        /// <summary>
        /// Gets the path to the PData directory.
        /// </summary>
        public string PDataPath { get; }

        /// <summary>
        /// Gets a flag which determines whether a rescue export should be performed or not.
        /// </summary>
        public bool IsRescueExportEnabled { get; }

        /// <summary>
        /// Gets the path to the rescue export directory.
        /// </summary>
        public string RescueExportPath { get; }

        /// <summary>
        /// Gets a <see cref="bool"/> value that indicates whether the patient shall and can be deleted or not.
        /// </summary>
        public bool DeletePatient { get; }

        /// <summary>
        /// Gets a <see cref="PatientDto"/> which shall be deleted.
        /// </summary>
        public PatientDto Patient { get; }

        /// <summary>
        /// Gets the <see cref="DateTime"/> that is used as base for retrieving the configured grace time period.
        /// </summary>
        public DateTime DeletionDate { get; }
    }
}
