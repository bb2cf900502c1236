namespace VelnoLin.Data.Notifications.Dto.V1.Locks
{
  /// <summary>
  /// LockInfoAction defines what should be done with new lock info
  /// </summary>
  public enum LockInfoAction
  {
    /// <summary>
    /// None is zero, so a default value requests no action.
    /// </summary>
    None,
    Add,
    Remove
  }
}
