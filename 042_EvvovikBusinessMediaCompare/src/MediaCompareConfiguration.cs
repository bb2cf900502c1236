/*
 * Holds the item-count limits for media comparison, defaulting to four non-volume and two volume
 * items, under a fixed type identifier.
 */
namespace Evvovik.Business.MediaCompare
{
  using VelnoLin.Business.Model.Contracts.Configuration;
  using System;

  [Serializable]
  public class MediaCompareConfiguration : IVersionableSidexisConfiguration
  {
    public MediaCompareConfiguration()
    {
      this.MaxNonVolumeItemsCount = 4;
      this.MaxVolumeItemsCount = 2;
    }

    public int MaxNonVolumeItemsCount { get; set; }

    public int MaxVolumeItemsCount { get; set; }

    public string TypeIdentifier
    {
      get { return "MediaCompareConfiguration"; }
    }

    /// <summary>
    /// Always reports false, whatever the limits hold.
    /// </summary>
    public bool IsRelevantForNotification
    {
      get { return false; }
    }
  }
}
