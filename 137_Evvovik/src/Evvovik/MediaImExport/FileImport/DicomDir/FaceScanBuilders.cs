/*
 * Builds a face-scan media tree from DICOM files: a scan node under the given parent, a surface
 * under the scan, and a mesh and a texture sequence under the surface. The mesh bytes and the
 * texture bytes are each read as a private raw-data blob from the DICOM file that a composite GUID
 * resolves to through the series paths. They are then decoded as OBJ geometry or as a FreeImage
 * bitmap. Each node takes its GUID from the supplied tree GUIDs, or gets a new one when that entry
 * is null.
 */
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.GenericImExport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using Triangle = VelnoLin.Tools.Types.Triangle;
using Vertex = VelnoLin.Tools.Types.Vertex;

namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    public class FaceScanBuilders
    {
        #region buildingFaceScan

        public static MediaLoadResult BuildFaceScan(IMediaFactory mediaFactory, INewMediaBaseModel parent, IStreamProvider streamProvider, SeriesPathsHolder seriesPathsHolder,
            string? meshGuid, string? textureGuid, VolumeTreeGuids treeGuids, ImportDataSource importDataSource)
        {
            IScanModel scanModel = mediaFactory.CreateMediaModel<IScanModel>("FS.Scan");
            ((IMediaBaseModelInternal)scanModel).Guid = treeGuids.FsScanGuid ?? Guid.NewGuid();
            parent.AddChild(scanModel);

            ISurfaceModel surfaceModel = mediaFactory.CreateMediaModel<ISurfaceModel>("FS.Surface");
            ((IMediaBaseModelInternal)surfaceModel).Guid = treeGuids.SurfaceGuid ?? Guid.NewGuid();
            ((IMediaBaseModelInternal)surfaceModel).WasCreatedOnSite = false;
            scanModel.AddChild(surfaceModel);

            // An identity matrix is passed as the transformation handed to the OBJ reader.
            IMeshModel meshModel = BuildMesh(mediaFactory, Matrix3D.Identity, meshGuid, seriesPathsHolder, treeGuids.MeshGuid ?? Guid.NewGuid());
            surfaceModel.AddChild(meshModel);
            ITextureSequenceModel textureModel = BuildTexture(mediaFactory, textureGuid, seriesPathsHolder, treeGuids.TextureSequenceGuid ?? Guid.NewGuid());
            surfaceModel.AddChild(textureModel);

            // The result carries only the scan root; its other two arguments are null.
            MediaLoadResult retVal = new MediaLoadResult(scanModel, null, null);

            // All four nodes are collected so the import data source can be applied to the whole
            // tree, with the surface passed on its own as well.
            IMediaBaseModel[] all = new IMediaBaseModel[] { scanModel, surfaceModel, meshModel, textureModel };
            CommonImportExportTools.TryFillGenxData(importDataSource, retVal, surfaceModel, all);

            return retVal;
        }

        #endregion buildingFaceScan

        #region blobUtilities

        private static ITextureSequenceModel BuildTexture(IMediaFactory mediaFactory, string? textureGuid, SeriesPathsHolder mediaDirectory, Guid guid)
        {
            using MemoryStream imgMs = new MemoryStream(LoadBlob(mediaDirectory, textureGuid));
            using FreeImageBitmap rawFreeImage = new(imgMs);
            // The bitmap is turned to top-left orientation before its pixels are read, so that the
            // TopLeft orientation set on the texture below matches the pixel data.
            FreeImageWriter.SetImageOrientationToTopLeft(rawFreeImage, FreeImageReader.GetOrientation(rawFreeImage));
            IOwsRasterImage rasterImage = FreeImageReader.LoadRasterImageDataAndHeader(rawFreeImage);
            Texture t = new Texture();
            t.Pixel = rasterImage.PixelData;
            t.BitsPerPixel = rasterImage.Header.Format.BitsPerPixel;
            // The texture's color format is converted from the raster header's pixel format; bits
            // per pixel come from the same format.
            t.ColorFormat = rasterImage.Header.Format.ToPixelColorFormat();
            t.Width = rasterImage.Header.PixelWidth;
            t.Height = rasterImage.Header.PixelHeight;
            t.Orientation = TextureOrientation.TopLeft;

            ITextureSequenceModel _TextureModel = mediaFactory.CreateMediaModel<ITextureSequenceModel>("FS.TextureSequence");
            ((IMediaBaseModelInternal)_TextureModel).Guid = guid;
            _TextureModel.Import(t);

            return _TextureModel;
        }

        private static IMeshModel BuildMesh(IMediaFactory mediaFactory, Matrix3D transformation, string? meshGuid, SeriesPathsHolder mediaDirectory, Guid guid)
        {
            (List<Triangle> vl, List<Vertex> normalsVertices) = ObjReader.Load(new MemoryStream(LoadBlob(mediaDirectory, meshGuid)), transformation);
            IMeshModel _MeshModel = mediaFactory.CreateMediaModel<IMeshModel>("FS.Mesh");
            ((IMediaBaseModelInternal)_MeshModel).Guid = guid;
            _MeshModel.Import(vl, normalsVertices);

            return _MeshModel;
        }

        /// <summary>
        /// Opens the DICOM file at the path resolved for the GUID and returns its private raw data;
        /// a null array throws InvalidDataException, which stops the whole face-scan build.
        /// </summary>
        private static byte[] LoadBlob(SeriesPathsHolder seriesPathsHolder, string? compositeGUID)
        {
            using var reader = new DicomReader(DicomDirTools.GetPath(seriesPathsHolder, compositeGUID));
            return reader.PrivRawDataArray() ?? throw new InvalidDataException();
        }

        #endregion blobUtilities
    }
}
