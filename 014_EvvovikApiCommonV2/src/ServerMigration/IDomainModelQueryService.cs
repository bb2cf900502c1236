using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.ServerMigration
{
    /// <summary>
    /// Represents a service allowing to load all patients and media objects from the database to be used during an
    /// <see cref="IServerMigrationStub"/>.
    /// </summary>
    public interface IDomainModelQueryService
    {
        /// <summary>
        /// Retrieves all patient guids of this sidexis installation.
        /// </summary>
        /// <returns>All patient guids.</returns>
        IEnumerable<Guid> GetAllPatientGuids();

        /// <summary>
        /// Retrieves all media guids for the given patient regardless of a missing or outdated media descriptor.
        /// </summary>
        /// <param name="patientGuid">The guids of the patients to query for.</param>
        /// <returns>All media guids of the given patient.</returns>
        IEnumerable<Guid> GetAllMediaGuids(Guid patientGuid);
    }
}
