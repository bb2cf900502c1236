/*
 * Contract for rendering a raster image or scan, found by its Guid, into an ImageSource. The
 * overloads can choose whether deleted or hidden items are rendered and can report both states
 * through out parameters.
 */
using System;
using System.Windows.Media;


namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    public interface IViewboxRenderStrategy
    {
        ImageSource TryToRender(Guid rasterImageOrScanGuid, bool renderDeleted, bool renderHidden, out bool isDeleted, out bool isHidden);
        ImageSource TryToRender(Guid rasterImageOrScanGuid, out bool isDeleted, out bool isHidden);
        ImageSource TryToRender(Guid rasterImageOrScanGuid, bool renderDeleted, bool renderHidden);
        ImageSource TryToRender(Guid rasterImageOrScanGuid);
    }
}
