/*
 * Declares panning of the current frame by a WPF Vector delta.
 */
using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

public interface IPanableFrameHost
{
    void PanCurrentMediaFrame(Vector deltaPan);
}
