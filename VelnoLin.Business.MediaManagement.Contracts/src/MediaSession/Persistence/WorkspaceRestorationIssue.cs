
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    /// <summary>
    /// WorkspaceRestorationIssue values used by the callers.
    /// </summary>
    public enum WorkspaceRestorationIssue
    {
        CalibrationChange,
        DeletedMedia,
        Exception,
        ExcludedMedia,
        InsufficientMemory,
        LayoutConfigurationNotAvailable,
        MovedMedia,
        NoLockAcquired,
        NoValidFramesFound,
        NotEnoughMemory,
        NotEnoughMemoryAvailable,
        PatientLocked,
        Unknown,
        WorkspaceRestored,
    }
}
