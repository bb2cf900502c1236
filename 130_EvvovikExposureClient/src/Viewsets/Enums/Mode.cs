namespace Evvovik.Exposure.Client.Viewsets.Enums
{
  /// <summary>The modes for view handling.</summary>
  public enum Mode
  {
    /// <summary>No mode defined.</summary>
    None,
    /// <summary>View is locked.</summary>
    Locked,
    /// <summary>Administration mode.</summary>
    Administration,
    /// <summary>Item is created.</summary>
    Creation,
    /// <summary>Item is edited.</summary>
    Edit,
    /// <summary>Item is copied.</summary>
    Copy,
    /// <summary>Item is deleted.</summary>
    Delete,
  }
}
