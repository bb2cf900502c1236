/*
 * Imports TIFF files as raster image media. TryGatherMedia copies the stream into memory, declines
 * data that is not a TIFF, decodes the bitmap, rotates it to top-left and builds a MediaInfo with
 * a SHA-512 pixel hash, a PNG preview, a creation date and patient info taken from tags. The
 * MediaInfo holds a local factory that later asks the provider for the stream again and decodes it
 * a second time to build the raster model, so the provider must still give the same data then.
 * Both passes share GetEvvovikTiffImportOrientation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using static VelnoLin.Tools.Cryptography.HashingAlgorithm;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage;

namespace Evvovik.MediaImExport.FileImport;

public class EvvovikTiffFileImporter : IMediaFileImporter
{
    public bool CanFilesBeDirectoryMonitored => true;

    /// <summary>
    /// The Orientation tag wins when it converts to a number. Otherwise a missing
    /// PhotometricInterpretation gives the enum default and the value 2 gives TopLeft. Any other
    /// value falls to the Software tag: a missing tag or a non-internal image gives TopLeft, and a
    /// JPEG-compressed or internal image gives BottomRight. Example: PhotometricInterpretation 1
    /// with a Software string marked internal and not JPEG-compressed gives BottomRight.
    /// </summary>
    public static ImageOrientation GetEvvovikTiffImportOrientation(List<VelnoLin.Tools.MediaFileIO.Tiff.FreeImageTiffTag> tags)
    {
        var orientationTag = tags.Find(t => t.TagKey == "Orientation");
        // A tag that Find does not match leads to the HasValue check below, which falls through to
        // the PhotometricInterpretation rules.
        var orientationTagValue = CommonLoadSaveTools.ToShort(orientationTag);

        if (orientationTagValue.HasValue)
            return FreeImageReader.OrientationCodeToEnum(orientationTagValue.Value);

        var photometricInterpretationValue = CommonLoadSaveTools.ToShort(tags.Find(t => t.TagKey == "PhotometricInterpretation"));

        if (!photometricInterpretationValue.HasValue)
            return default(ImageOrientation);

        if (photometricInterpretationValue == 2)
            // RGB
            return ImageOrientation.TopLeft;

        var software = tags.Find(t => t.TagKey == "Software");
        if (software == null)
            return ImageOrientation.TopLeft;
        var softwareString = new XGSoftwareString(software.TagValue);

        if (softwareString.GetIsJpegCompressed())
            return ImageOrientation.BottomRight;

        if (!softwareString.GetIsInternalImage())
            return ImageOrientation.TopLeft;
        
        return ImageOrientation.BottomRight;
    }

    public List<string> GetSupportedFileExtensions()
    {
        return new List<string> { ".tif", ".tiff" };
    }

    public IMediaInfoSource? TryGatherMedia(IStreamProvider streamProvider)
    {
        var mediaInfo = GetMediaInfo(streamProvider);

        if (mediaInfo == null)
            return null;

        return new SingleMediaInfoSource(mediaInfo);
    }

    private static MediaInfo? GetMediaInfo(IStreamProvider streamProvider)
    {
        using var inputTiff = streamProvider.ProvideStream();
        using var inputTiffMemory = StreamTools.LoadIntoMemoryStream(inputTiff);

        // Returning null here makes TryGatherMedia return null, so the importer declines the file.
        if (FreeImageAPI.FreeImage.GetFileTypeFromStream(inputTiffMemory) != FreeImageAPI.FREE_IMAGE_FORMAT.FIF_TIFF)
            return null;

        var tiffData = CommonLoadSaveTools.GetFixedBitmap(inputTiffMemory, false);

        var filepath = streamProvider.Filepath;

        var bitmap = tiffData.Image;
        var destinationColorOptions = bitmap.Header;
        // The pixels are rotated in place before hashing and the preview, so both reflect the
        // top-left orientation.
        bitmap.PixelData
            .SetImageOrientationToTopLeft(destinationColorOptions, GetEvvovikTiffImportOrientation(tiffData.Tags));

        // This is rows times bytes per row, not width times height: 100 rows with a stride of 300
        // give 30000.
        var pixelCount = bitmap.Header.PixelHeight * bitmap.Header.Stride;

        var initialHash = ComputeHash(bitmap.PixelData, HashAlgorithmType.Sha512);
        var pngStream = CommonImportExportTools.CreatePreviewImage(bitmap.PixelData, bitmap.Header);

        var originalTakeDate = TiffDataHelpers.GetCreationDateFromTag(tiffData.Tags)
            ?? TiffDataHelpers.GetCreationDateFromPluginData(tiffData.Tags);

        var isImport = true;
        // A file whose name starts with "TWAIN Scan" is passed on with isImport false. A null
        // filepath keeps it true.
        if (filepath != null && Path.GetFileName(filepath).StartsWith("TWAIN Scan"))
            isImport = false;

        var mediaImportInfo = new MediaInfo(CreateMediaModel, filepath, tiffData.Descriptor, originalTakeDate,
            pixelCount, initialHash, new PreviewImageImportInfo(".png", pngStream),
            TiffDataHelpers.GetPatientInfo(tiffData.Tags), false);

        // This captures streamProvider and isImport. The progress factory and parent arguments are
        // not used.
        MediaLoadResult CreateMediaModel(IMediaFactory manager, Func<IProgressSequence> progressSequenceFactory, INewMediaBaseModel parent)
        {
            return ImportFactory(streamProvider, manager, isImport);
        }

        return mediaImportInfo;
    }

    /// <summary>
    /// This decodes the stream again instead of reusing the bitmap from GetMediaInfo, and it does
    /// not repeat the FIF_TIFF check.
    /// </summary>
    private static MediaLoadResult? ImportFactory(IStreamProvider streamprovider, IMediaFactory mediaFactory, bool isImport)
    {
        using var inputTiff = streamprovider.ProvideStream();
        using var inputTiffMemory = StreamTools.LoadIntoMemoryStream(inputTiff);

        var tiffData = CommonLoadSaveTools.GetFixedBitmap(inputTiffMemory, false);

        var arr = tiffData.Image.PixelData;
        var destinationColorOptions = tiffData.Image.Header;

        // This applies the same orientation rule as the preview pass, so the model matches the
        // hashed pixels.
        arr.SetImageOrientationToTopLeft(
            destinationColorOptions,
            GetEvvovikTiffImportOrientation(tiffData.Tags));

        var media = mediaFactory.CreateMediaModel<IRasterImageModel>(tiffData.Descriptor);
        media.IsInitial = true;

        media.Import(arr, destinationColorOptions, tiffData.RawInfo, isImport);

        // ClassicRegions is set only when a tooth number could be read from the take type.
        var teeth = TryGetTeethFromClassicTakeType(tiffData.ClassicTakeType);
        if (teeth != null)
            media.ClassicRegions = ClassicRegionCollection.SafeBuild(teeth);

        // Orders come from the converted tags, and the finding list is always empty.
        return new MediaLoadResult((IMediaBaseModel)media,
            CommonImportExportTools.TryGetOrders(media, ConvertTools.GetNgProperties(tiffData.Tags), null),
            Array.Empty<FindingImportInfo>());
    }

    private static string[]? TryGetTeethFromClassicTakeType(string takeTypeText)
    {
        // A null take type gives null here and then null from the method.
        if (string.IsNullOrWhiteSpace(takeTypeText))
        {
            return null;
        }
        // The type and regio parts are read from the same text, sanitized, and then combined into
        // one tooth-number string.
        var takeType = VelnoLin.Tools.Types.ClassicTakeTypeHelper.GetType(takeTypeText);
        var takeTypeSanitized = VelnoLin.Tools.Types.ClassicTakeTypeHelper.SanitizeTakeTypePart(takeType);
        var regio = VelnoLin.Tools.Types.ClassicTakeTypeHelper.SanitizeTakeTypePart(VelnoLin.Tools.Types.ClassicTakeTypeHelper.GetRegio(takeTypeText));
        var teethInClassicTakeType = VelnoLin.Tools.Types.ClassicTakeTypeHelper.TryGetToothNumberFromTakeTypeAndRegio(takeTypeSanitized, regio);

        // A blank result gives null. Otherwise the result is a one-element array.
        if (string.IsNullOrWhiteSpace(teethInClassicTakeType))
        {
            return null;
        }

        return new string[] { teethInClassicTakeType };
    }
}
