namespace Evvovik.Api.Common.V1.ServerMigration
{
    /// <summary>
    /// Queries the domain model for server migration steps of the first API version.
    /// </summary>
    public interface IDomainModelQueryService : Evvovik.Api.Common.V2.ServerMigration.IDomainModelQueryService
    {
    }
}
