using System.Collections.Specialized;
using System.Configuration;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.Configuration
{
  /// <summary>
  /// General configuration for Media timeline.
  /// </summary>
  internal abstract class TimelineConfiguration
  {
    private static readonly int _reducedTimelineBrushSize;
    private static readonly int _timelineBrushSize;

    /// <summary>
    /// Runs once on first use of the class, so configuration changes after that are not picked up.
    /// </summary>
    static TimelineConfiguration()
    {
      NameValueCollection nameValueCollection = ConfigurationManager.GetSection("TimelineConfiguration") as NameValueCollection;
      // Both sizes fall back to 20 when the key is absent.
      _timelineBrushSize = nameValueCollection.GetConfigurationValue("TimelineBrushSize", 20);
      _reducedTimelineBrushSize = nameValueCollection.GetConfigurationValue("ReducedTimelineBrushSize", 20);
    }

    /// <summary>
    /// Gets the timeline brush size.
    /// </summary>
    public static int TimelineBrushSize => _timelineBrushSize;

    /// <summary>
    /// Gets the reduced timeline brush size.
    /// </summary>
    public static int ReducedTimelineBrushSize => _reducedTimelineBrushSize;
  }
}
