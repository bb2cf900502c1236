/*
 * Declares scrolling of the current frame by a double delta.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

public interface IScrollableFrameHost
{
    void ScrollCurrentMediaFrame(double delta);
}
