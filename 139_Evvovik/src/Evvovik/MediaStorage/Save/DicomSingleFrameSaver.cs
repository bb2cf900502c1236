/*
 * Turns raster image models into single-frame DICOM streams. Save requires an IRasterImageModel,
 * stores its external acquisition metadata through the gateway, then builds the DICOM with
 * isRescue set to false. BuildSingleFrameStreamFromRasterImage can also be called directly with
 * either flag. The pixel data comes from the model's default source instance and is written into a
 * writer that the converter prefills from the model.
 */
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.Save
{
    public class DicomSingleFrameSaver : IMediaBaseModelSaver
    {
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;
        private readonly AcquisitionInfoToDicomConverter _acquisitionInfoToDicomConverter;

        public DicomSingleFrameSaver(AcquisitionInfoGateway acquisitionInfoGateway, AcquisitionInfoToDicomConverter acquisitionInfoToDicomConverter)
        {
            _acquisitionInfoGateway = acquisitionInfoGateway;
            _acquisitionInfoToDicomConverter = acquisitionInfoToDicomConverter;
        }

        public string SupportedFileType => "DICOM.SingleFrame";

        public Stream Save(IMediaBaseModel model)
        {
            var rasterImageModel = VelnoLin.Tools.Extensions.Media.BufferTools.AssertType<IRasterImageModel>(model, "Model must be a RasterImageModel");

            _acquisitionInfoGateway.SaveExternalMetadata(rasterImageModel);
            return BuildSingleFrameStreamFromRasterImage(rasterImageModel, false);
        }

        public MemoryStream BuildSingleFrameStreamFromRasterImage(IRasterImageModel rasterImageModel, bool isRescue)
        {
            DicomWriter dicomWriter = _acquisitionInfoToDicomConverter.ConvertToDicomRawInfo(rasterImageModel, isRescue);

            try
            {
                IOwsRasterImage image = rasterImageModel.GetDefaultSourceInstance().RasterImage;
                DicomModuleWriterRasterImage.SetPixelData(dicomWriter, image.Header, image.PixelData);
                // The stream is produced before the finally block disposes the writer, so it is
                // obtained while the writer is still open. The cast throws InvalidCastException if
                // SaveToStream returns any other stream type.
                return (MemoryStream)dicomWriter.SaveToStream();
            }
            finally
            {
                dicomWriter?.Dispose();
            }
        }
    }
}
