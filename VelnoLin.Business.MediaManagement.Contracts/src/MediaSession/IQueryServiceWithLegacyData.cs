
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Gives the query service together with the legacy data of volumes.
    /// </summary>
    public interface IQueryServiceWithLegacyData
    {
    }
}
