namespace Evvovik.Business.MediaCompare
{
  using System.Windows.Media.Media3D;

  /// <summary>
  /// This class holds the roi pos at the time we synced once
  /// </summary>
  internal class FocusPointRoiPosOnSyncStart
  {
    /// <summary>
    /// Gets or sets the roi position
    /// </summary>
    public Point3D RoiPos { get; set; }
  }
}
