/*
 * Lock levels numbered from None at 0 to Exclusive at 3.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.Locks
{
  public enum NotificationLockLevel
  {
    None,
    Read,
    Write,
    Exclusive
  }
}
