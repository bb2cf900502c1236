namespace Evvovik.Presentation.Diagnosis
{
  using System.Collections.Specialized;
  using System.Configuration;

  /// <summary>
  /// Provides configuration settings for the <see cref="DiagnosisPresentationModule"/>.
  /// </summary>
  public abstract class DiagnosisPresentationConfiguration
  {
    private static readonly bool _showFindingImagePopup;

    /// <summary>
    /// Initializes static members of the <see cref="DiagnosisPresentationConfiguration"/> class.
    /// </summary>
    static DiagnosisPresentationConfiguration()
    {
      // A missing section or one of another type gives null here, and the popup setting falls back
      // to false.
      var configurationSection = ConfigurationManager.GetSection("DiagnosisConfiguration") as NameValueCollection;
      // This is read once, when the type is first used. Config changes made after that are not
      // seen until the process restarts.
      _showFindingImagePopup = configurationSection?.GetConfigurationValue("ShowFindingImagePopup", defaultValue: false) ?? false;
    }
    /// <summary>
    /// Indicates whether a helper popup, displaying the image a finding is attached to, will be shown while the
    /// user is editing the finding’s descriptive text. Default is <c>false.</c>
    /// </summary>
    public static bool ShowFindingImagePopup => _showFindingImagePopup;
  }
}
