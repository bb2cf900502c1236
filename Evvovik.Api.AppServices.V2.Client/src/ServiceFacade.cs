using System;
using Evvovik.Api.AppServices.V2.Types.Media;

namespace Evvovik.Api.AppServices.V2.Client
{
    /// <summary>
    /// Entry points of the version 2 services that a host inside the program serves itself: the
    /// host sets the override, and calls made in the same process go to it.
    /// </summary>
    public static class ServiceFacade
    {
        /// <summary>
        /// Attaches a computed raster image (scan guid, image info, pixel data) to a scan; set by
        /// the host that can do it in process, null while none is there.
        /// </summary>
        public static Func<Guid, RasterImageAttachInfo, byte[], RasterImageAcquiredInfo> AttachComputedRasterImageOverride { get; set; }

        /// <summary>
        /// Attaches a computed raster image to the scan <paramref name="scanGuid"/> through the
        /// override; throws when no host has set one.
        /// </summary>
        public static RasterImageAcquiredInfo AttachComputedRasterImage(Guid scanGuid, RasterImageAttachInfo rasterImageAttachInfo, byte[] pixelData)
        {
            var attach = AttachComputedRasterImageOverride
                ?? throw new InvalidOperationException("No host serves the attaching of computed raster images in this process.");

            return attach(scanGuid, rasterImageAttachInfo, pixelData);
        }
    }
}
