using Evvovik.Sidexis.Business.Common.Configuration;

namespace Evvovik.Business.Sidexis3GApp.Contracts.Settings
{
  /// <summary>
  /// The interface definition for the presentation settings configuration.
  /// </summary>
  public interface IPresentationSettingsConfigModel
  {
    #region Public Properties

    /// <summary>
    /// Gets or sets the current used projection type of CEPH.
    /// </summary>
    CephProjectionType CephProjectionType { get; set; }

    /// <summary>
    /// Gets or sets the width of the focus point line.
    /// </summary>
    int FocusPointLineThickness { get; set; }

    /// <summary>
    /// Gets or sets the current used graphic performance mode.
    /// </summary>
    GraphicPerformanceMode PerformanceMode { get; set; }

    #endregion
  }
}
