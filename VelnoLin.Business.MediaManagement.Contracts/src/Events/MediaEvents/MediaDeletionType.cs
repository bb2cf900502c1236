
namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// How media were deleted.
    /// </summary>
    public enum MediaDeletionType
    {
        Delete,
        Purge,
        Restore,
    }
}
