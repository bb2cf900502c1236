using System;

namespace Evvovik.Presentation.MediaManagement
{
  /// <summary>
  /// Carries whether the modules are loaded to handlers of a change event.
  /// </summary>
  public class ModulesLoadedChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Ctor.
    /// </summary>
    public ModulesLoadedChangedEventArgs(bool areModulesLoaded)
    {
      AreModulesLoaded = areModulesLoaded;
    }

    /// <summary>
    /// Are modules loaded.
    /// </summary>
    public bool AreModulesLoaded { get; private set; }
  }
}
