namespace Evvovik.MediaEraser.ServerModule
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Evvovik.Api.RawDataEraser.V2;
    using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;

    /// <summary>
    /// Represents an <see cref="IEraserJob"/>.
    /// </summary>
    internal class EraserJob : IEraserJob
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EraserJob"/> class.
        /// </summary>
        /// <param name="eraser">The eraser object representing the <see cref="IEraser"/> which handles the
        /// <see cref="EraserJob"/>.</param>
        /// <param name="isBackupEnabled">Indicates whether all objects of the concerning category shall be backed up or not.</param>
        /// <param name="backupPath">The path where the backup shall be stored.</param>
        /// <param name="parameters">A list of <see cref="CategoryEraseParameters"/> which setup the conditions for
        /// deleting raw data objects.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="eraser"/> is <c>null</c>.
        /// </exception>
        public EraserJob(
            Eraser eraser,
            bool isBackupEnabled,
            string backupPath,
            IList<CategoryEraseParameters> parameters)
        {
            // Only the eraser is checked; a null parameter list fails in the ReadOnlyCollection
            // constructor instead, and a null backup path is passed through unchecked.
            if (eraser == null)
            {
                throw new ArgumentNullException(nameof(eraser));
            }

            this.Eraser = eraser;
            this.IsBackupEnabled = isBackupEnabled;
            this.BackupPath = backupPath;
            // Wraps the caller's list without copying it, so later changes to that list remain
            // visible through Parameters.
            this.Parameters = new ReadOnlyCollection<CategoryEraseParameters>(parameters);
        }

        /// <summary>
        /// Gets the <see cref="Eraser"/> which handles the <see cref="EraserJob"/>.
        /// </summary>
        public Eraser Eraser { get; }

        /// <summary>
        /// Gets a value that indicates whether all objects of the concerning category shall be backed up or not.
        /// </summary>
        public bool IsBackupEnabled { get; }

        /// <summary>
        /// Gets the path where the backup shall be stored.
        /// </summary>
        public string BackupPath { get; }

        /// <summary>
        /// Gets a list of <see cref="CategoryEraseParameters"/> which setup the conditions for
        /// deleting raw data objects.
        /// </summary>
        public IReadOnlyList<CategoryEraseParameters> Parameters { get; }

        /// <summary>
        /// Executes the <see cref="EraserJob"/>.
        /// </summary>
        public void Erase()
        {
            // Runs synchronously on the caller's thread and forwards the captured settings
            // unchanged; any exception the eraser lets escape reaches the caller.
            this.Eraser.Erase(this.IsBackupEnabled, this.BackupPath, this.Parameters);
        }
    }
}
