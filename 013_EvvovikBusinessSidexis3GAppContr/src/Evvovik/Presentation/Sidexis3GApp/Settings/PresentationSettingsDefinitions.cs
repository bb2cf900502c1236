namespace Evvovik.Presentation.Sidexis3GApp.Settings
{
  /// <summary>
  /// The xml settings definitions for this application.
  /// </summary>
  public static class PresentationSettingsDefinitions
  {
    #region Constants

    /// <summary>The min FocusPointThickness in pixel.</summary>
    private const int FOCUS_POINT_THICKNESS_MINIMUM = 1;

    /// <summary>The max FocusPointThickness in pixel.</summary>
    private const int FOCUS_POINT_THICKNESS_MAXIMUM = 5;

    #endregion

    #region Public Methods and Operators
    /// <summary>
    /// Gets the min FocusPointThickness in pixel.
    /// </summary>
    public static int FocusPointThicknessMinValue
    {
      // The bounds are fixed at compile time; a configured thickness is expected to fall within 1
      // to 5 pixels inclusive.
      get
      {
        return FOCUS_POINT_THICKNESS_MINIMUM;
      }
    }


    /// <summary>
    /// Gets the max FocusPointThickness in pixel.
    /// </summary>
    public static int FocusPointThicknessMaxValue
    {
      // Pairs with the minimum above, so a range check reads as min <= value <= max, e.g. 3 passes
      // and 6 fails.
      get
      {
        return FOCUS_POINT_THICKNESS_MAXIMUM;
      }
    }
    #endregion
  }
}
