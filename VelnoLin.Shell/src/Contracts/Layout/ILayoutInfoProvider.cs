using System;
using System.Windows;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Tells where the shell's phase bar stands on the screen and when it moves.
    /// </summary>
    public interface ILayoutInfoProvider
    {
        event Action PositionChanged;

        Point GetPhasebarPosition();
    }
}
