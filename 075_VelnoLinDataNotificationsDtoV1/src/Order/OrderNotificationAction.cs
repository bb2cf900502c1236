/*
 * What happened to an order: Created 0, Deleted 1, Modified 2.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.Order
{
  public enum OrderNotificationAction
  {
    Created,
    Deleted,
    Modified
  }
}
