namespace Evvovik.Exposure.Client.Viewsets.Enums
{
  /// <summary>The sub modes for view handling.</summary>
  public enum Submode
  {
    /// <summary>Default submode.</summary>
    Normal,
    /// <summary>Order submode.</summary>
    Order,
    /// <summary>Swap order submode.</summary>
    Swapping,
  }
}
