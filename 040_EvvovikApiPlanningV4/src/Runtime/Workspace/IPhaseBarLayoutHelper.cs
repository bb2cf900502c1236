using System;
using System.Windows;

namespace Evvovik.Api.Planning.V4.Runtime.Workspace
{
    /// <summary>
    /// Tells an extension where the phase bar is, so its view can leave room for it.
    /// </summary>
    public interface IPhaseBarLayoutHelper
    {
        void RegisterForPositionChanged(Action<Point> phasebarPositionCallback);

        Point GetPhasebarPosition();
    }
}
