/*
 * Two scan modes: Standard is 0, the default, and Oem is 1.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.AppServices
{
  public enum ScanMode
  {
    Standard,
    Oem
  }
}
