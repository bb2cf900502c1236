/*
 * Lock types; None is 0, Media is set to 2, so no member has 1.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.Locks
{
  public enum NotificationLockType
  {
    None,
    /// <summary>
    /// Later members count up from here: Session 3 through ExposureEditor 6.
    /// </summary>
    Media = 2,
    Session,
    Patient,
    Finding,
    ExposureEditor,
  }
}
