namespace Evvovik.Business.MediaCompare
{
  using System;
  using System.Windows.Media.Media3D;

  /// <summary>
  /// Pairs a visible-frame count with a parameterless action to run for it.
  /// </summary>
  internal class IntActionPair
  {
    /// <summary>
    /// Gets or sets the number of visible frames
    /// </summary>
    public int NumberOfVisibleFrames { get; set; }

    public Action ToDo { get; set; }
  }
}
