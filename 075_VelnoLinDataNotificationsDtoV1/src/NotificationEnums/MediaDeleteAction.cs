/*
 * Three outcomes of a media delete action, numbered 0 to 2.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.NotificationEnums
{
  public enum MediaDeleteAction
  {
    Deleted,
    Restored,
    DeletedPermanent
  }
}
