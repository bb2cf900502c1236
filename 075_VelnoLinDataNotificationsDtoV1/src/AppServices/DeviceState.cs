/*
 * Five device states, numbered 0 to 4 in declaration order.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.AppServices
{
public enum DeviceState
  {
    available,
    error,
    inProgress,
    rescue,
    unavailable,
  }
}
