/*
 * Health levels numbered from 1, so the default value 0 is unnamed.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.SystemHealth
{
  public enum SystemHealthState
  {
    Green = 1,
    Yellow = 2,
    Red = 3
  }
}
