/*
 * Converts media enums and media-summary containers from the core media contracts into the API's
 * own types, and converts media enums in the other direction too. API-to-core enum conversion uses
 * switch statements, and core-to-API conversion does reverse lookups in two static tables that
 * pair the same members. Container conversion builds API summary objects from the core containers
 * and finds each matching node by Guid in the tree rooted at `mediaBaseModel.RootNode`.
 * Projections, original images and pixel data are wrapped in `Lazy` or a delegate, so the original
 * and computed raster containers can point at each other without recursing while they are built.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    using Evvovik.Api.Common.V2.Media;

    /// <summary>
    /// Stateless extension methods. The two static tables are the only shared data, are filled once
    /// by their initializers and are only read afterwards.
    /// </summary>
    static class Extensions
    {
        /// <summary>
        /// Maps each of the 32 named API classifications to the core member of the same name, one
        /// case per member.
        /// </summary>
        public static VelnoLin.Tools.Extensions.Media.MediaClassification ToOws (this Evvovik.Api.Common.V2.Media.MediaClassification mediaClassification)
        {
            switch(mediaClassification)
            {
                case MediaClassification.Void:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Void;
                case MediaClassification.ExtraoralXRay:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRay;
                case MediaClassification.ExtraoralXRayOPG:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayOPG;
                case MediaClassification.ExtraoralXRayCeph:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCeph;
                case MediaClassification.ExtraoralXRayCephLateral:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCephLateral;
                case MediaClassification.ExtraoralXRayCephAP:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCephAP;
                case MediaClassification.ExtraoralXRayCephPA:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCephPA;
                case MediaClassification.ExtraoralXRayTransversal:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayTransversal;
                case MediaClassification.ExtraoralXRayLongitudinal:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayLongitudinal;
                case MediaClassification.ExtraoralXRayAxial:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayAxial;
                case MediaClassification.ExtraoralXRayCoronal:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCoronal;
                case MediaClassification.ExtraoralXRaySagittal:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRaySagittal;
                case MediaClassification.ExtraoralXRayBitewing:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayBitewing;
                case MediaClassification.ExtraoralXRayTMJ:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayTMJ;
                case MediaClassification.ExtraoralXRaySinus:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRaySinus;
                case MediaClassification.ExtraoralXRayVolume:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayVolume;
                case MediaClassification.ExtraoralMRVolume:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralMRVolume;
                case MediaClassification.ExtraoralPhoto:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralPhoto;
                case MediaClassification.ExtraoralPhotoStatus:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralPhotoStatus;
                case MediaClassification.ExtraoralVideo:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralVideo;
                case MediaClassification.IntraoralXRay:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRay;
                case MediaClassification.IntraoralXRayStatus:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayStatus;
                case MediaClassification.IntraoralXRayBitewing:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayBitewing;
                case MediaClassification.IntraoralXRayEndoSequence:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayEndoSequence;
                case MediaClassification.IntraoralPhoto:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralPhoto;
                case MediaClassification.IntraoralPhotoStatus:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralPhotoStatus;
                case MediaClassification.IntraoralVideo:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralVideo;
                case MediaClassification.Photo:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Photo;
                case MediaClassification.AcceptanceTest:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.AcceptanceTest;
                case MediaClassification.ConstancyTest:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ConstancyTest;
                case MediaClassification.Service:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Service;
                case MediaClassification.Planning:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Planning;
                // Reached for any value that is not one of the named members, such as an integer
                // cast to the enum. The message includes the offending value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(mediaClassification), "Unknown MediaClassification value: "+ mediaClassification);
            }
        }
        /// <summary>
        /// Maps an API category to the core one; the pairs must match the mediaCategories
        /// table below.
        /// </summary>
        public static VelnoLin.Tools.Extensions.Media.MediaCategory ToOws (this Evvovik.Api.Common.V2.Media.MediaCategory mediaCategory)
        {
            switch(mediaCategory)
            {
                // Every category maps to the core member of the same name.
                case MediaCategory.RasterImage:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.RasterImage;
                case MediaCategory.VectorImage:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.VectorImage;
                case MediaCategory.Scan:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Scan;
                case MediaCategory.Volume:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Volume;
                case MediaCategory.VolumeSequence:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.VolumeSequence;
                case MediaCategory.Extension:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Extension;
                case MediaCategory.Mesh:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Mesh;
                case MediaCategory.TextureSequence:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.TextureSequence;
                case MediaCategory.Report:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Report;
                case MediaCategory.VideoSequence:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.VideoSequence;
                case MediaCategory.Audio:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Audio;
                case MediaCategory.Protocol:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Protocol;
                case MediaCategory.Documentation:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Documentation;
                case MediaCategory.Blob:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Blob;
                case MediaCategory.Surface:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Surface;
                // Unlike the classification switch, this throws without a message, so only the
                // parameter name is reported.
                default:
                    throw new ArgumentOutOfRangeException(nameof(mediaCategory));
            }
        }
        /// <summary>
        /// Needs `mediaBaseModel` to contain a raster image model with the container's raster image
        /// Guid, because `ToApiRasterImage` looks it up with `Single`.
        /// </summary>
        public static IOriginalRasterImageContainer ToApi(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IOriginalRasterImageContainer originalRasterImageContainer, IMediaBaseModel mediaBaseModel)
        {
            // The raster summary and the scan are resolved right away, so lookup failures surface
            // here. Projections are converted only when the `Lazy` value is first read. The
            // `ToList` result is then cached, and later reads return the same list.
            return new OriginalRasterImageContainer(
                rasterImage: originalRasterImageContainer.ToApiRasterImage(mediaBaseModel),
                scan: originalRasterImageContainer.TryGetScanFromRasterImage(mediaBaseModel),
                projections: new Lazy<IReadOnlyCollection<IComputedRasterImageContainer>>(() => originalRasterImageContainer.Projections
                                                                                                                                .Select(computedRasterImageContainer => computedRasterImageContainer.ToApi(mediaBaseModel))
                                                                                                                                .ToList()));
        }
        /// <summary>
        /// Needs no model tree, because every field is copied straight from the core summaries.
        /// `MediaSummary` and its `MediaDescriptor` must be non-null, or a `NullReferenceException`
        /// is thrown while building.
        /// </summary>
        public static IExtensionContainer ToApi(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IExtensionContainer owsExtensionContainer)
        {
            // The extension summary and the anchor take the same seven values in the same order:
            // Guid, name, initial flag, creation time, descriptor logical name, anatomic regions
            // and patient Guid. A null anchor stays null instead of being converted.
            return new ExtensionContainer(
                mediaSummary: new ExtensionMediaSummary(owsExtensionContainer.MediaSummary.Guid,
                                                     owsExtensionContainer.MediaSummary.Name,
                                                     owsExtensionContainer.MediaSummary.IsInitial,
                                                     owsExtensionContainer.MediaSummary.CreationTimeStamp,
                                                     owsExtensionContainer.MediaSummary.MediaDescriptor.LogicalName,
                                                     owsExtensionContainer.MediaSummary.AnatomicRegions,
                                                     owsExtensionContainer.MediaSummary.PatientGuid.Value),
                anchor: owsExtensionContainer.Anchor is null ? null : new MediaSummary(owsExtensionContainer.Anchor.Guid,
                                                                                       owsExtensionContainer.Anchor.Name,
                                                                                       owsExtensionContainer.Anchor.IsInitial,
                                                                                       owsExtensionContainer.Anchor.CreationTimeStamp,
                                                                                       owsExtensionContainer.Anchor.MediaDescriptor.LogicalName,
                                                                                       owsExtensionContainer.Anchor.AnatomicRegions,
                                                                                       owsExtensionContainer.Anchor.PatientGuid.Value));
        }
        /// <summary>
        /// Mirrors the original-container conversion. The raster summary and scan are built now,
        /// and the back-reference to the original image is deferred.
        /// </summary>
        public static IComputedRasterImageContainer ToApi(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IComputedRasterImageContainer computedRasterImageContainer, IMediaBaseModel mediaBaseModel)
        {
            // The original is converted only when this `Lazy` is first read. The original's own
            // projections are also lazy, so neither object converts the other during construction.
            // Each such read builds a fresh original container.
            return new ComputedRasterImageContainer(
                rasterImage: computedRasterImageContainer.ToApiRasterImage(mediaBaseModel),
                scan: computedRasterImageContainer.TryGetScanFromRasterImage(mediaBaseModel),
                originalRasterImage: new Lazy<IOriginalRasterImageContainer>(() => computedRasterImageContainer.OriginalRasterImage.ToApi(mediaBaseModel))
            );
        }
        /// <summary>
        /// Returns a scan summary for the raster image's scan, or null when the container reports
        /// no scan. The order Guid comes from the matching model node, not from the core summary.
        /// </summary>
        public static IScanMediaSummary TryGetScanFromRasterImage(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IRasterImageContainer rasterImageContainer, IMediaBaseModel mediaBaseModel)
        {
            // `TryGetScan` signals absence with null, which is the only reason this method returns
            // null.
            var owsApiScan = rasterImageContainer.TryGetScan();

            // Returning here skips the model lookup, so a missing scan node is never an error when
            // there is no scan.
            if(owsApiScan == null)
                return null;

            // `MeAndDescendants` is searched by Guid, so the root itself can be the scan. `Single`
            // throws if no node matches or if more than one does, so the Guid must occur exactly
            // once in the tree.
            var modelScan = mediaBaseModel.RootNode.MeAndDescendants().Single(baseModel => baseModel.Guid == owsApiScan.Guid);
            // The order can be null, so the last constructor argument uses `?.` and passes a null
            // order Guid instead of throwing.
            IOrderModel order = modelScan.Order;

            // Apart from the order, all fields come from the core scan summary, in the same order
            // as the other summaries in this class.
            return new ScanMediaSummary(owsApiScan.Guid,
                                        owsApiScan.Name,
                                        owsApiScan.IsInitial,
                                        owsApiScan.CreationTimeStamp,
                                        owsApiScan.MediaDescriptor.LogicalName,
                                        owsApiScan.AnatomicRegions,
                                        owsApiScan.PatientGuid.Value,
                                        order?.Guid);
        }
        /// <summary>
        /// Builds a summary whose metadata is copied now, while the pixels are loaded only through
        /// the `loadImageData` delegate.
        /// </summary>
        public static RasterImageMediaSummary ToApiRasterImage(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IRasterImageContainer rasterImage, IMediaBaseModel mediaBaseModel)
        {
            // This lookup runs eagerly, so a missing or duplicated raster image model makes this
            // method throw at call time, before any image data is requested. `OfType` skips nodes
            // that are not raster image models even if their Guid matches.
            var rasterImageModel = mediaBaseModel.RootNode.MeAndDescendants().OfType<IRasterImageModel>().Single(imageModel => imageModel.Guid == rasterImage.RasterImage.Guid);

            // The delegate captures `rasterImageModel`. Every call to `loadImageData` fetches the
            // default source instance again and builds a new `RasterImage`, so callers that need
            // the pixels more than once should keep the result.
            return new RasterImageMediaSummary(
                guid: rasterImage.RasterImage.Guid,
                name: rasterImage.RasterImage.Name,
                isInitial: rasterImage.RasterImage.IsInitial,
                acquisitionOrImportTimeStamp: rasterImage.RasterImage.CreationTimeStamp,
                descriptorLogicalName: rasterImage.RasterImage.MediaDescriptor.LogicalName,
                anatomicRegions: rasterImage.RasterImage.AnatomicRegions,
                patientGuid: rasterImage.RasterImage.PatientGuid.Value,
                loadImageData: () => {
                    // The default source instance must be an `IRasterImageSource`, or `as` gives
                    // null and reading `RasterImage` throws `NullReferenceException`.
                    var apiRasterImage = (rasterImageModel.GetDefaultSourceInstance() as IRasterImageSource).RasterImage;
                    // The callbacks and the pixel fields below cast the image to
                    // `IOwsRasterImage`, so that cast must also succeed. Coordinates are cast to
                    // `int` before each call, so floating-point coordinates are truncated toward
                    // zero: (2.9, 0.4) addresses pixel (2, 0).
                    return new RasterImage(
                        isValidPosition : (x, y) => (apiRasterImage as IOwsRasterImage).IsValidPosition((int)x, (int)y),
                        getPixelIndex   : (x, y) => (apiRasterImage as IOwsRasterImage).GetPixelIndex((int)x, (int)y),
                        getPixel        : (x, y) => {
                                                     // Each pixel read makes one call into the core image
                                                     // and wraps the result in a new API `Pixel`, copying
                                                     // its color format and data reference.
                                                     var owsPixel = (apiRasterImage as IOwsRasterImage).GetPixel((int)x, (int)y);
                                                     // The `Pixel` takes the same `PixelData` value the
                                                     // core pixel exposes. Whether that is a copy depends
                                                     // on the core type.
                                                     return new Pixel(owsPixel.ColorFormat, owsPixel.PixelData);
                                                  },
                        header          : new RasterImageHeader(apiRasterImage.Header.PixelWidth,
                                                                apiRasterImage.Header.PixelHeight,
                                                                apiRasterImage.Header.Format,
                                                                apiRasterImage.Header.Stride,
                                                                apiRasterImage.Header.PhysicalPixelSizeX,
                                                                apiRasterImage.Header.PhysicalPixelSizeY),
                        pixelData       : (apiRasterImage as IOwsRasterImage).PixelData,
                        pixelSizeX      : (apiRasterImage as IOwsRasterImage).PixelSizeX.Value,
                        pixelSizeY      : (apiRasterImage as IOwsRasterImage).PixelSizeY.Value);
                }
            );
        }
        /// <summary>
        /// Reverse lookup table for classification `ToApi`. It holds the same 32 pairs as the
        /// `ToOws` switch, each API key paired with the core member of the same name. The values
        /// must stay distinct, or the reverse lookup would return whichever pair it meets first.
        /// </summary>
        static Dictionary<MediaClassification, VelnoLin.Tools.Extensions.Media.MediaClassification> mediaClassifications = new Dictionary<MediaClassification, VelnoLin.Tools.Extensions.Media.MediaClassification>()
        {
            { MediaClassification.Void, VelnoLin.Tools.Extensions.Media.MediaClassification.Void },
            { MediaClassification.ExtraoralXRay, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRay },
            { MediaClassification.ExtraoralXRayOPG, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayOPG },
            { MediaClassification.ExtraoralXRayCeph, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCeph },
            { MediaClassification.ExtraoralXRayCephLateral, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCephLateral },
            { MediaClassification.ExtraoralXRayCephAP, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCephAP },
            { MediaClassification.ExtraoralXRayCephPA, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCephPA },
            { MediaClassification.ExtraoralXRayTransversal, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayTransversal },
            { MediaClassification.ExtraoralXRayLongitudinal, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayLongitudinal },
            { MediaClassification.ExtraoralXRayAxial, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayAxial },
            { MediaClassification.ExtraoralXRayCoronal, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCoronal },
            { MediaClassification.ExtraoralXRaySagittal, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRaySagittal },
            { MediaClassification.ExtraoralXRayBitewing, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayBitewing },
            { MediaClassification.ExtraoralXRayTMJ, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayTMJ },
            { MediaClassification.ExtraoralXRaySinus, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRaySinus },
            { MediaClassification.ExtraoralXRayVolume, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayVolume },
            { MediaClassification.ExtraoralMRVolume, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralMRVolume },
            { MediaClassification.ExtraoralPhoto, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralPhoto },
            { MediaClassification.ExtraoralPhotoStatus, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralPhotoStatus },
            { MediaClassification.ExtraoralVideo, VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralVideo },
            { MediaClassification.IntraoralXRay, VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRay },
            { MediaClassification.IntraoralXRayStatus, VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayStatus },
            { MediaClassification.IntraoralXRayBitewing, VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayBitewing },
            { MediaClassification.IntraoralXRayEndoSequence, VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayEndoSequence },
            { MediaClassification.IntraoralPhoto, VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralPhoto },
            { MediaClassification.IntraoralPhotoStatus, VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralPhotoStatus },
            { MediaClassification.IntraoralVideo, VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralVideo },
            { MediaClassification.Photo, VelnoLin.Tools.Extensions.Media.MediaClassification.Photo },
            { MediaClassification.AcceptanceTest, VelnoLin.Tools.Extensions.Media.MediaClassification.AcceptanceTest },
            { MediaClassification.ConstancyTest, VelnoLin.Tools.Extensions.Media.MediaClassification.ConstancyTest },
            { MediaClassification.Service, VelnoLin.Tools.Extensions.Media.MediaClassification.Service },
            { MediaClassification.Planning, VelnoLin.Tools.Extensions.Media.MediaClassification.Planning },
        };

        /// <summary>
        /// Reverse table for the category ToApi, kept in step with the ToOws switch above.
        /// </summary>
        static Dictionary<MediaCategory, VelnoLin.Tools.Extensions.Media.MediaCategory> mediaCategories = new Dictionary<MediaCategory, VelnoLin.Tools.Extensions.Media.MediaCategory>()
        {
            { MediaCategory.RasterImage, VelnoLin.Tools.Extensions.Media.MediaCategory.RasterImage },
            { MediaCategory.VectorImage, VelnoLin.Tools.Extensions.Media.MediaCategory.VectorImage },
            { MediaCategory.Scan, VelnoLin.Tools.Extensions.Media.MediaCategory.Scan },
            { MediaCategory.Volume, VelnoLin.Tools.Extensions.Media.MediaCategory.Volume },
            { MediaCategory.VolumeSequence, VelnoLin.Tools.Extensions.Media.MediaCategory.VolumeSequence },
            { MediaCategory.Extension, VelnoLin.Tools.Extensions.Media.MediaCategory.Extension },
            { MediaCategory.Mesh, VelnoLin.Tools.Extensions.Media.MediaCategory.Mesh },
            { MediaCategory.TextureSequence, VelnoLin.Tools.Extensions.Media.MediaCategory.TextureSequence },
            { MediaCategory.Report, VelnoLin.Tools.Extensions.Media.MediaCategory.Report },
            { MediaCategory.VideoSequence, VelnoLin.Tools.Extensions.Media.MediaCategory.VideoSequence },
            { MediaCategory.Audio, VelnoLin.Tools.Extensions.Media.MediaCategory.Audio },
            { MediaCategory.Protocol, VelnoLin.Tools.Extensions.Media.MediaCategory.Protocol },
            { MediaCategory.Documentation, VelnoLin.Tools.Extensions.Media.MediaCategory.Documentation },
            { MediaCategory.Blob, VelnoLin.Tools.Extensions.Media.MediaCategory.Blob },
            { MediaCategory.Surface, VelnoLin.Tools.Extensions.Media.MediaCategory.Surface },
        };
        /// <summary>
        /// Converts a core classification back to the API member by searching the table's values,
        /// the opposite direction of the switch in the first `ToOws`.
        /// </summary>
        public static Evvovik.Api.Common.V2.Media.MediaClassification ToApi(this VelnoLin.Tools.Extensions.Media.MediaClassification mediaClassification)
        {
            // Core values with no entry in the table are rejected here with the value in the
            // message, so the `First` call below never runs without a match.
            if(!mediaClassifications.ContainsValue(mediaClassification))
                throw new ArgumentOutOfRangeException(nameof(mediaClassification), "Unknown MediaClassification value: "+ mediaClassification);

            // Both `ContainsValue` and `First` scan all entries in turn, so one conversion makes
            // at most two passes over the 32 pairs. For example, core `ExtraoralXRayOPG` matches
            // one pair and returns API `ExtraoralXRayOPG`.
            return mediaClassifications.First(kvp => kvp.Value == mediaClassification).Key;
        }
        /// <summary>
        /// Converts a core category back to the API category through the reverse table, the
        /// opposite direction of the category `ToOws`.
        /// </summary>
        public static Evvovik.Api.Common.V2.Media.MediaCategory ToApi(this VelnoLin.Tools.Extensions.Media.MediaCategory mediaCategory)
        {
            // Unmapped core categories throw; the others map back as in the ToOws switch.
            if(!mediaCategories.ContainsValue(mediaCategory))
                throw new ArgumentOutOfRangeException(nameof(mediaCategory), "Unknown MediaCategory value: "+ mediaCategory);

            // Because the table's values are distinct and the check above guarantees a match,
            // `First` returns the single key paired with this value, for example `Surface` for
            // core `Surface`.
            return mediaCategories.First(kvp => kvp.Value == mediaCategory).Key;
        }
    }
}
