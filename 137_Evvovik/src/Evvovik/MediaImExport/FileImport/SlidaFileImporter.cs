/*
 * Turns an image file with TIFF tags into a MediaInfo, and groups paths into DICOM volumes.
 * GetMediaInfo loads the stream into memory and decodes it. It can overwrite the acquisition date
 * and take type, turns the pixels to top-left orientation, and measures size and hash. Building
 * the image model is deferred to a callback that runs when a media manager is supplied.
 * ThirdPartyImporter can filter paths by extension, asks its reader for volumes, and reports the
 * paths that no volume used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ManagedDcmtkWrapper2;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileImport
{
    public static class SlidaFileImporter
    {
        public static MediaInfo GetMediaInfo(IStreamProvider streamProvider, DateTime? acquisitionDateTime, string classicTakeType)
        {
            using (var inputStream = streamProvider.ProvideStream())
            using (var memoryStream = inputStream.LoadIntoMemoryStream())
            {
                var tiffData = CommonLoadSaveTools.GetFixedBitmap(memoryStream, false);

                var pixelData = tiffData.Image.PixelData;
                var header = tiffData.Image.Header;

                // Patching runs before the callback is built, so the model later imports the
                // patched acquisition data.
                var infoSource = PatchAcquisitionDataIfGiven(acquisitionDateTime, classicTakeType, tiffData.RawInfo);

                // The hash and size are taken after reorientation, so they cover the pixel data as
                // it will be imported.
                pixelData.SetImageOrientationToTopLeft(header, EvvovikTiffFileImporter.GetEvvovikTiffImportOrientation(tiffData.Tags));
                // The size is rows times bytes per row; for example, 1000 rows with a stride of
                // 3000 give 3,000,000 bytes.
                var size = header.PixelHeight * header.Stride;
                var hash = pixelData.ComputeHash();

                // This lambda captures the decoded pixels, header and info source and runs only
                // when the caller invokes it. An explicit acquisition date wins over the date from
                // the tags, which wins over the date from plugin data.
                return new MediaInfo((manager, progressSequenceFactory, parent) =>
                {
                    var img = manager.CreateMediaModel<IRasterImageModel>(tiffData.Descriptor);
                    img.IsInitial = true;
                    img.IsReimport = true;
                    img.Import(pixelData, header, infoSource);

                    var orders = CommonImportExportTools.TryGetOrders(img, ConvertTools.GetNgProperties(tiffData.Tags), null);

                    return new MediaLoadResult(img, orders, findings: Array.Empty<FindingImportInfo>());
                },
                    streamProvider.Filepath,
                    tiffData.Descriptor,
                    acquisitionDateTime ?? TiffDataHelpers.GetCreationDateFromTag(tiffData.Tags) ?? TiffDataHelpers.GetCreationDateFromPluginData(tiffData.Tags),
                    size, hash, null, null, false);
            }
        }

        private static IAcquisitionInfoSource PatchAcquisitionDataIfGiven(DateTime? acquisitionDateTime, string classicTakeType, IAcquisitionInfoSource infoSource)
        {
            // With neither value given there is nothing to patch, and the source returns
            // unchanged.
            if (!acquisitionDateTime.HasValue && string.IsNullOrEmpty(classicTakeType))
            {
                return infoSource;
            }
            else if (infoSource?.RawAcquisitionInfo is EvvovikTiffRawInfo rawInfo)
            {
                if (acquisitionDateTime.HasValue)
                {
                    var dateTimeString = acquisitionDateTime.Value.ToString(format: "yyyy:MM:dd HH:mm:ss");
                    // All existing DateTime tags are removed first so that exactly one remains;
                    // 0x0132 is the standard TIFF DateTime tag, written in the TIFF "yyyy:MM:dd
                    // HH:mm:ss" form.
                    rawInfo.TiffTags.RemoveAll(t => t.TagKey == "DateTime"); // remove(!) any other given DateTime
                    rawInfo.TiffTags.Add(item: new FreeImageTiffTag(tagId: 0x0132, tagKey: "DateTime", type: FreeImageTiffTag.FI_TagType.ASCII, tagValue: dateTimeString));
                }

                // A null take type yields just the terminator, one byte. Only a result of five
                // bytes, such as four single-byte characters plus the terminator, is stored; any
                // other length leaves the supplement untouched.
                var szTakeType = (string)classicTakeType + "\0";
                var szTakeTypeBytes = EncodingHelper.GetCurrentEncoding().GetBytes(szTakeType);
                if (szTakeTypeBytes.Length == 5)
                {
                    // The supplement is read, changed and assigned back, which matters if the
                    // property returns a value copy.
                    var supplement = rawInfo.EvvovikSupplemental;
                    supplement.SzTakeType = szTakeTypeBytes;
                    rawInfo.EvvovikSupplemental = supplement;
                }

                // rawInfo was changed in place, so the tiffData raw info carries the same edits.
                return new AcquisitionInfoSource(evvovikTiffRawInfo: rawInfo, exifXml: null);
            }
            else
            {
                // Without Evvovik TIFF raw info, a new acquisition source is built from the given
                // values alone; date and take type may each be absent.
                return new AcquisitionInfoSource(new AcquisitionInfoS42
                {
                    AcquisitionDateTime = acquisitionDateTime,
                    TakeType = ClassicTakeTypeHelper.GetType(classicTakeType),
                    Region = ClassicTakeTypeHelper.GetRegio(classicTakeType)
                });
            }
        }
    }

    public class ThirdPartyImporter : IThirdPartyImporter
    {
        private readonly ThirdPartyReader _thirdPartyReader;
        public ThirdPartyImporter()
        {
            _thirdPartyReader = new ThirdPartyReader();
        }

        public IReadOnlyCollection<MediaInfo> GatherThirdPartyVolumes(string[] paths, bool checkExtension, out string[] unusedPaths)
        {
            // The extension check ignores case; without it every path goes to the reader.
            var pathsToCheck = checkExtension ? paths.Where(path => string.Equals(Path.GetExtension(path), ".dcm", StringComparison.OrdinalIgnoreCase)).ToArray() : paths;
            var volumes = _thirdPartyReader.GetMediaDescription(pathsToCheck);
            if (!volumes.Any())
            {
                // With no volumes found, every input path is reported unused, including paths the
                // filter dropped.
                unusedPaths = paths;
                return Array.Empty<MediaInfo>();
            }

            // For paths a.dcm, b.dcm and c.txt and one volume of a.dcm and b.dcm, only c.txt is
            // left. Except also drops duplicate paths and compares strings exactly.
            unusedPaths = paths.Except(volumes.SelectMany(desc => desc.orderedSlicePaths)).ToArray();

            return volumes.Select(description => _thirdPartyReader.ToMediaInfo(description)).ToList();
        }
    }
}
