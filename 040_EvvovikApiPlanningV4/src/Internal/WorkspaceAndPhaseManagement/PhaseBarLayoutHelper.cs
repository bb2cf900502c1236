using System;
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Api.Planning.V4.Runtime.Workspace;

namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement
{
  /// <summary>
  /// Relays phase bar position changes to registered callbacks; Dispose detaches from the layout
  /// provider, so no callback fires afterwards.
  /// </summary>
  internal class PhaseBarLayoutHelper : IPhaseBarLayoutHelper, IDisposable
  {
    private readonly ILayoutInfoProvider    _layoutInfoProvider;
    private readonly List<Action<Point>>    _callbacks;

    public PhaseBarLayoutHelper(ILayoutInfoProvider layoutInfoProvider)
    {
      _layoutInfoProvider = layoutInfoProvider;
      _callbacks          = new List<Action<Point>>();

      _layoutInfoProvider.PositionChanged += LayoutInfoProviderOnPositionChanged;
    }

    public void RegisterForPositionChanged(Action<Point> phasebarPositionCallback)
    {
      // Callbacks are never removed, and adding one twice means it is invoked twice per change.
      _callbacks.Add(phasebarPositionCallback);
    }

    public Point GetPhasebarPosition()
    {
      return _layoutInfoProvider.GetPhasebarPosition();
    }

    public void Dispose()
    {
      _layoutInfoProvider.PositionChanged -= LayoutInfoProviderOnPositionChanged;
    }

    private void LayoutInfoProviderOnPositionChanged()
    {
      // The position is read once per change, so every callback receives the same point.
      var phasebarPosition = _layoutInfoProvider.GetPhasebarPosition();

      foreach (var callback in _callbacks)
      {
        callback(phasebarPosition);
      }
    }
  }
}
