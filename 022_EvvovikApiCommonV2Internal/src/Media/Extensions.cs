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
    /// Converts between the public plug-in media types and the core media model in both directions.
    /// Enum maps throw on unknown values instead of guessing a default.
    /// </summary>
    static class Extensions
    {
        /// <summary>
        /// Maps an API classification to the core member of the same name. Every member must also
        /// have a pair in mediaClassifications so the reverse lookup agrees.
        /// </summary>
        public static VelnoLin.Tools.Extensions.Media.MediaClassification ToOws (this Evvovik.Api.Common.V2.Media.MediaClassification mediaClassification)
        {
            switch(mediaClassification)
            {
                case MediaClassification.Unigraph:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Unigraph;
                case MediaClassification.Texture:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Texture;
                case MediaClassification.Mark:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Mark;
                case MediaClassification.EnergySubtraction:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.EnergySubtraction;
                case MediaClassification.Bright:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Bright;
                case MediaClassification.Queen12:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Queen12;
                case MediaClassification.RadioenergyCompare:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.RadioenergyCompare;
                case MediaClassification.Endo:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Endo;
                case MediaClassification.Cds:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Cds;
                case MediaClassification.Auxiliary:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Auxiliary;
                case MediaClassification.Aqua:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Aqua;
                case MediaClassification.SlidingColor:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.SlidingColor;
                case MediaClassification.Sketch:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Sketch;
                case MediaClassification.Bg:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Bg;
                case MediaClassification.Blend:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Blend;
                case MediaClassification.NonDicom:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.NonDicom;
                case MediaClassification.Sb80:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Sb80;
                case MediaClassification.Df30:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Df30;
                case MediaClassification.Ias:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Ias;
                case MediaClassification.Hdpix1:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Hdpix1;
                case MediaClassification.Clec:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Clec;
                case MediaClassification.Irb:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Irb;
                case MediaClassification.Sdac:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Sdac;
                case MediaClassification.Mir:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Mir;
                case MediaClassification.Segmentation:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Segmentation;
                case MediaClassification.EndoPerio:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.EndoPerio;
                case MediaClassification.Grayscale:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Grayscale;
                case MediaClassification.Binary:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Binary;
                case MediaClassification.Edges:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Edges;
                case MediaClassification.Symmetric:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Symmetric;
                case MediaClassification.Darkness:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Darkness;
                case MediaClassification.Colorized:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Colorized;
                default:
                    // Any value outside the listed members, such as an integer cast to the enum,
                    // ends here. A member added to the API enum without a case here also throws.
                    throw new ArgumentOutOfRangeException(nameof(mediaClassification), "Unknown MediaClassification value: "+ mediaClassification);
            }
        }
        /// <summary>
        /// Maps an API storage category to the core one; the pairs must match the mediaCategories
        /// table below.
        /// </summary>
        public static VelnoLin.Tools.Extensions.Media.MediaCategory ToOws (this Evvovik.Api.Common.V2.Media.MediaCategory mediaCategory)
        {
            switch(mediaCategory)
            {
                // API None corresponds to core Original; every other category maps to the member
                // of the same name.
                case MediaCategory.None:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Original;
                case MediaCategory.Preview:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Preview;
                case MediaCategory.Uncommitted:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Uncommitted;
                case MediaCategory.Library:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Library;
                case MediaCategory.Recycled:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Recycled;
                case MediaCategory.Accounting:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Accounting;
                case MediaCategory.Obsolete:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Obsolete;
                case MediaCategory.Temporary:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Temporary;
                case MediaCategory.Archive:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Archive;
                case MediaCategory.Teaching:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Teaching;
                case MediaCategory.Deleted:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Deleted;
                case MediaCategory.ThirdParty:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.ThirdParty;
                case MediaCategory.PreModified:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.PreModified;
                case MediaCategory.Anonymous:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.Anonymous;
                case MediaCategory.TeaserImage:
                    return VelnoLin.Tools.Extensions.Media.MediaCategory.TeaserImage;
                default:
                    // Unlike the classification switch, this throw carries no message naming the
                    // value; only the parameter name is reported.
                    throw new ArgumentOutOfRangeException(nameof(mediaCategory));
            }
        }
        /// <summary>
        /// Converts a core original raster image container to its API form. The image summary and
        /// scan are built at once, and the projections on demand.
        /// </summary>
        public static IOriginalRasterImageContainer ToApi(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IOriginalRasterImageContainer originalRasterImageContainer, IMediaBaseModel mediaBaseModel)
        {
            return new OriginalRasterImageContainer(
                rasterImage: originalRasterImageContainer.ToApiRasterImage(mediaBaseModel),
                scan: originalRasterImageContainer.TryGetScanFromRasterImage(mediaBaseModel),
                projections: new Lazy<IReadOnlyCollection<IComputedRasterImageContainer>>(() => originalRasterImageContainer.Projections
                                                                                                                                .Select(computedRasterImageContainer => computedRasterImageContainer.ToApi(mediaBaseModel))
                                                                                                                                .ToList()));
        }
        /// <summary>
        /// Copies the extension's summary and optional anchor into API objects. Unlike the raster
        /// containers this needs no model tree, so no order Guid is attached.
        /// </summary>
        public static IExtensionContainer ToApi(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IExtensionContainer owsExtensionContainer)
        {
            return new ExtensionContainer(
                extension: new ExtensionMediaSummary(owsExtensionContainer.MediaSummary.Guid,
                                                     owsExtensionContainer.MediaSummary.Name,
                                                     owsExtensionContainer.MediaSummary.IsInitial,
                                                     owsExtensionContainer.MediaSummary.CreationTimeStamp,
                                                     owsExtensionContainer.MediaSummary.MediaDescriptor.LogicalName,
                                                     owsExtensionContainer.MediaSummary.AnatomicRegionLight,
                                                     owsExtensionContainer.MediaSummary.PatientGuid.Value),
                anchor: owsExtensionContainer.Anchor is null ? null : new MediaSummary(owsExtensionContainer.Anchor.Guid,
                                                                                       owsExtensionContainer.Anchor.Name,
                                                                                       owsExtensionContainer.Anchor.IsInitial,
                                                                                       owsExtensionContainer.Anchor.CreationTimeStamp,
                                                                                       owsExtensionContainer.Anchor.MediaDescriptor.LogicalName,
                                                                                       owsExtensionContainer.Anchor.AnatomicRegionLight,
                                                                                       owsExtensionContainer.Anchor.PatientGuid.Value));
        }
        /// <summary>
        /// Converts a computed raster image and links it back to its original, which is converted
        /// only when first read.
        /// </summary>
        public static IComputedRasterImageContainer ToApi(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IComputedRasterImageContainer computedRasterImageContainer, IMediaBaseModel mediaBaseModel)
        {
            return new ComputedRasterImageContainer(
                rasterImage: computedRasterImageContainer.ToApiRasterImage(mediaBaseModel),
                scan: computedRasterImageContainer.TryGetScanFromRasterImage(mediaBaseModel),
                originalRasterImage: new Lazy<IOriginalRasterImageContainer>(() => computedRasterImageContainer.OriginalRasterImage.ToApi(mediaBaseModel))
            );
        }
        /// <summary>
        /// Wraps the scan linked to a raster image together with the Guid of its order, which only
        /// the model node carries and the core scan summary does not.
        /// </summary>
        public static IScanMediaSummary TryGetScanFromRasterImage(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IRasterImageContainer rasterImageContainer, IMediaBaseModel mediaBaseModel)
        {
            var owsApiScan = rasterImageContainer.TryGetScan();

            // A raster image without a scan yields null here, and the containers above then carry
            // a null scan.
            if(owsApiScan == null)
                return null;

            // Single throws when the scan's Guid is missing from the model tree or appears twice,
            // so a scan returned by TryGetScan must also be present in mediaBaseModel.
            var modelScan = mediaBaseModel.RootNode.MeAndDescendants().Single(baseModel => baseModel.Guid == owsApiScan.Guid);
            // A scan may belong to no order; the null order then passes through as a null order
            // Guid instead of throwing.
            IOrderModel order = modelScan.Order;

            return new ScanMediaSummary(owsApiScan.Guid,
                                        owsApiScan.Name,
                                        owsApiScan.IsInitial,
                                        owsApiScan.CreationTimeStamp,
                                        owsApiScan.MediaDescriptor.LogicalName,
                                        owsApiScan.AnatomicRegionLight,
                                        owsApiScan.PatientGuid.Value,
                                        order?.Guid);
        }
        public static RasterImageMediaSummary ToApiRasterImage(this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IRasterImageContainer rasterImage, IMediaBaseModel mediaBaseModel)
        {
            // Throws if no raster image model in the tree carries this Guid, or if more than one
            // does, so the model must be the same media tree the container came from. The lookup
            // runs at once, while the pixel data is read only later in the callback below.
            var rasterImageModel = mediaBaseModel.RootNode.MeAndDescendants().OfType<IRasterImageModel>().Single(imageModel => imageModel.Guid == rasterImage.RasterImage.Guid);

            return new RasterImageMediaSummary(
                guid: rasterImage.RasterImage.Guid,
                name: rasterImage.RasterImage.Name,
                isInitial: rasterImage.RasterImage.IsInitial,
                creationTimeStamp: rasterImage.RasterImage.CreationTimeStamp,
                logicalName: rasterImage.RasterImage.MediaDescriptor.LogicalName,
                anatomicRegionLight: rasterImage.RasterImage.AnatomicRegionLight,
                patientGuid: rasterImage.RasterImage.PatientGuid.Value,
                provideDataCallback: () => {
                    // Pixel data is fetched only when the callback runs, and on every call, so a
                    // later call reads the source instance current at that time. The "as" casts
                    // yield null when the source or image lacks the interface, and the next member
                    // access then throws a NullReferenceException instead of an
                    // InvalidCastException.
                    var apiRasterImage = (rasterImageModel.GetDefaultSourceInstance() as IRasterImageSource).RasterImage;
                    return new RasterImage(
                        isValidPosition : (x, y) => (apiRasterImage as IOwsRasterImage).IsValidPosition(x, y),
                        getPixelIndex   : (x, y) => (apiRasterImage as IOwsRasterImage).GetPixelIndex(x, y),
                        getPixel        : (x, y) => {
                                                     // The core pixel is copied into a new API Pixel on
                                                     // every call, so plug-ins never hold the core pixel
                                                     // object itself.
                                                     var owsPixel = (apiRasterImage as IOwsRasterImage).GetPixel(x, y);
                                                     return new Pixel(owsPixel.ColorFormat, owsPixel.PixelData);
                                                  },
                        header          : new RasterImageHeader(apiRasterImage.Header.PixelWidth,
                                                                apiRasterImage.Header.PixelHeight,
                                                                apiRasterImage.Header.Format,
                                                                apiRasterImage.Header.Stride,
                                                                apiRasterImage.Header.PhysicalPixelSizeX,
                                                                apiRasterImage.Header.PhysicalPixelSizeY),
                        pixels          : (apiRasterImage as IOwsRasterImage).PixelData,
                        pixelSizeX      : (apiRasterImage as IOwsRasterImage).PixelSizeX.Value,
                        pixelSizeY      : (apiRasterImage as IOwsRasterImage).PixelSizeY.Value);
                }
            );
        }
        /// <summary>
        /// Reverse table for ToApi. It must list the same pairs as the ToOws switch; a pair missing
        /// here makes ToApi throw for a value that ToOws can still produce.
        /// </summary>
        static Dictionary<MediaClassification, VelnoLin.Tools.Extensions.Media.MediaClassification> mediaClassifications = new Dictionary<MediaClassification, VelnoLin.Tools.Extensions.Media.MediaClassification>()
        {
            { MediaClassification.Unigraph, VelnoLin.Tools.Extensions.Media.MediaClassification.Unigraph },
            { MediaClassification.Texture, VelnoLin.Tools.Extensions.Media.MediaClassification.Texture },
            { MediaClassification.Mark, VelnoLin.Tools.Extensions.Media.MediaClassification.Mark },
            { MediaClassification.EnergySubtraction, VelnoLin.Tools.Extensions.Media.MediaClassification.EnergySubtraction },
            { MediaClassification.Bright, VelnoLin.Tools.Extensions.Media.MediaClassification.Bright },
            { MediaClassification.Queen12, VelnoLin.Tools.Extensions.Media.MediaClassification.Queen12 },
            { MediaClassification.RadioenergyCompare, VelnoLin.Tools.Extensions.Media.MediaClassification.RadioenergyCompare },
            { MediaClassification.Endo, VelnoLin.Tools.Extensions.Media.MediaClassification.Endo },
            { MediaClassification.Cds, VelnoLin.Tools.Extensions.Media.MediaClassification.Cds },
            { MediaClassification.Auxiliary, VelnoLin.Tools.Extensions.Media.MediaClassification.Auxiliary },
            { MediaClassification.Aqua, VelnoLin.Tools.Extensions.Media.MediaClassification.Aqua },
            { MediaClassification.SlidingColor, VelnoLin.Tools.Extensions.Media.MediaClassification.SlidingColor },
            { MediaClassification.Sketch, VelnoLin.Tools.Extensions.Media.MediaClassification.Sketch },
            { MediaClassification.Bg, VelnoLin.Tools.Extensions.Media.MediaClassification.Bg },
            { MediaClassification.Blend, VelnoLin.Tools.Extensions.Media.MediaClassification.Blend },
            { MediaClassification.NonDicom, VelnoLin.Tools.Extensions.Media.MediaClassification.NonDicom },
            { MediaClassification.Sb80, VelnoLin.Tools.Extensions.Media.MediaClassification.Sb80 },
            { MediaClassification.Df30, VelnoLin.Tools.Extensions.Media.MediaClassification.Df30 },
            { MediaClassification.Ias, VelnoLin.Tools.Extensions.Media.MediaClassification.Ias },
            { MediaClassification.Hdpix1, VelnoLin.Tools.Extensions.Media.MediaClassification.Hdpix1 },
            { MediaClassification.Clec, VelnoLin.Tools.Extensions.Media.MediaClassification.Clec },
            { MediaClassification.Irb, VelnoLin.Tools.Extensions.Media.MediaClassification.Irb },
            { MediaClassification.Sdac, VelnoLin.Tools.Extensions.Media.MediaClassification.Sdac },
            { MediaClassification.Mir, VelnoLin.Tools.Extensions.Media.MediaClassification.Mir },
            { MediaClassification.Segmentation, VelnoLin.Tools.Extensions.Media.MediaClassification.Segmentation },
            { MediaClassification.EndoPerio, VelnoLin.Tools.Extensions.Media.MediaClassification.EndoPerio },
            { MediaClassification.Grayscale, VelnoLin.Tools.Extensions.Media.MediaClassification.Grayscale },
            { MediaClassification.Binary, VelnoLin.Tools.Extensions.Media.MediaClassification.Binary },
            { MediaClassification.Edges, VelnoLin.Tools.Extensions.Media.MediaClassification.Edges },
            { MediaClassification.Symmetric, VelnoLin.Tools.Extensions.Media.MediaClassification.Symmetric },
            { MediaClassification.Darkness, VelnoLin.Tools.Extensions.Media.MediaClassification.Darkness },
            { MediaClassification.Colorized, VelnoLin.Tools.Extensions.Media.MediaClassification.Colorized },
        };

        /// <summary>
        /// Reverse table for the category ToApi, kept in step with the ToOws switch above,
        /// including None paired with Original.
        /// </summary>
        static Dictionary<MediaCategory, VelnoLin.Tools.Extensions.Media.MediaCategory> mediaCategories = new Dictionary<MediaCategory, VelnoLin.Tools.Extensions.Media.MediaCategory>()
        {
            { MediaCategory.None, VelnoLin.Tools.Extensions.Media.MediaCategory.Original },
            { MediaCategory.Preview, VelnoLin.Tools.Extensions.Media.MediaCategory.Preview },
            { MediaCategory.Uncommitted, VelnoLin.Tools.Extensions.Media.MediaCategory.Uncommitted },
            { MediaCategory.Library, VelnoLin.Tools.Extensions.Media.MediaCategory.Library },
            { MediaCategory.Recycled, VelnoLin.Tools.Extensions.Media.MediaCategory.Recycled },
            { MediaCategory.Accounting, VelnoLin.Tools.Extensions.Media.MediaCategory.Accounting },
            { MediaCategory.Obsolete, VelnoLin.Tools.Extensions.Media.MediaCategory.Obsolete },
            { MediaCategory.Temporary, VelnoLin.Tools.Extensions.Media.MediaCategory.Temporary },
            { MediaCategory.Archive, VelnoLin.Tools.Extensions.Media.MediaCategory.Archive },
            { MediaCategory.Teaching, VelnoLin.Tools.Extensions.Media.MediaCategory.Teaching },
            { MediaCategory.Deleted, VelnoLin.Tools.Extensions.Media.MediaCategory.Deleted },
            { MediaCategory.ThirdParty, VelnoLin.Tools.Extensions.Media.MediaCategory.ThirdParty },
            { MediaCategory.PreModified, VelnoLin.Tools.Extensions.Media.MediaCategory.PreModified },
            { MediaCategory.Anonymous, VelnoLin.Tools.Extensions.Media.MediaCategory.Anonymous },
            { MediaCategory.TeaserImage, VelnoLin.Tools.Extensions.Media.MediaCategory.TeaserImage },
        };
        public static Evvovik.Api.Common.V2.Media.MediaClassification ToApi(this VelnoLin.Tools.Extensions.Media.MediaClassification mediaClassification)
        {
            // Values that have no API counterpart throw rather than falling back to a default, so
            // a new core member must be added to the table before plug-ins can see it.
            if(!mediaClassifications.ContainsValue(mediaClassification))
                throw new ArgumentOutOfRangeException(nameof(mediaClassification), "Unknown MediaClassification value: "+ mediaClassification);

            // The lookup is linear, which is cheap at this table size. If two keys ever shared one
            // value, First would return whichever comes earlier in enumeration order, so each core
            // value should appear only once.
            return mediaClassifications.First(kvp => kvp.Value == mediaClassification).Key;
        }
        public static Evvovik.Api.Common.V2.Media.MediaCategory ToApi(this VelnoLin.Tools.Extensions.Media.MediaCategory mediaCategory)
        {
            // Unmapped core categories throw, and Original maps back to None, the reverse of the
            // ToOws switch.
            if(!mediaCategories.ContainsValue(mediaCategory))
                throw new ArgumentOutOfRangeException(nameof(mediaCategory), "Unknown MediaCategory value: "+ mediaCategory);

            return mediaCategories.First(kvp => kvp.Value == mediaCategory).Key;
        }
    }
}
