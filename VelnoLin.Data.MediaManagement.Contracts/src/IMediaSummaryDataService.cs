namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// The service of media summaries; it has no operations of its own yet.
    /// </summary>
    public interface IMediaSummaryDataService
    {
    }
}
