/*
 * Kinds of media info change; ChangeDap, value 0, is the only one.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.NotificationEnums
{
  public enum MediaInfoChangeType
  {
    ChangeDap,
  }
}
