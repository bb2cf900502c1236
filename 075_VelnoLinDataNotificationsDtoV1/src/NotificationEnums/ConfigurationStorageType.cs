namespace VelnoLin.Data.Notifications.Dto.V1.NotificationEnums
{
  public enum ConfigurationStorageType
  {
    Global,              // the configuration is stored in the central configuration
    StationSpecific,     // The configuration is stored locally on the station
    User,                // The configuration is stored on the networked computer running the user session
    /// <summary>
    /// Unknown is last, so adding members before it shifts its number.
    /// </summary>
    Unknown
  }
}
