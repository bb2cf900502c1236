/*
 * Declares zooming of the current frame by a double zoom delta.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

public interface IZoomableFrameHost
{
    void ZoomCurrentMediaFrame(double deltaZoom);
}
