using System.Collections.Specialized;
using System.Configuration;

namespace Evvovik.Sidexis.Business.Common.Configuration
{
  /// <summary>
  /// Provides access to the volume adjustment configuration.
  /// </summary>
  public abstract class VolumeAdjustmentConfiguration
  {
    /// <summary>
    /// Initializes static members of the <see cref="VolumeAdjustmentConfiguration"/> class.
    /// </summary>
    static VolumeAdjustmentConfiguration()
    {
      // The properties are populated before first use. LoadConfiguration is public, so calling it
      // again re-reads the section.
      LoadConfiguration();
    }

    /// <summary>
    /// Gets or sets the maximum tilt head adjustment angle.
    /// </summary>
    /// <value>
    /// The maximum tilt head adjustment angle.
    /// </value>
    public static double MaximumTiltHeadAdjustmentAngle { get; private set; }

    /// <summary>
    /// Gets or sets the minimum tilt head adjustment angle.
    /// </summary>
    /// <value>
    /// The minimum tilt head adjustment angle.
    /// </value>
    public static double MinimumTiltHeadAdjustmentAngle { get; private set; }

    /// <summary>
    /// Loads the configuration.
    /// </summary>
    public static void LoadConfiguration()
    {
      // The "as" cast gives null when the section is missing or of another type, and that null is
      // passed on to GetConfigurationValue.
      var volumeConfig = ConfigurationManager.GetSection("VolumeAdjustmentConfiguration") as NameValueCollection;
      // Both angles fall back to 0 when unset, which leaves a zero-width range from minimum to
      // maximum. Nothing here checks that the minimum is below the maximum.
      MaximumTiltHeadAdjustmentAngle = volumeConfig.GetConfigurationValue("MaximumTiltHeadAdjustmentAngle", 0);
      MinimumTiltHeadAdjustmentAngle = volumeConfig.GetConfigurationValue("MinimumTiltHeadAdjustmentAngle", 0);
    }
  }
}
