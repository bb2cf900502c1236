using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using VelnoLin.Tools.Exceptions;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    /// <summary>
    /// container-object for the evvovik specific media/volume informations
    /// </summary>
    public static class EvvovikVolumeTools
    {
        /// <summary>
        /// loads the raw data of the middle slice of the given slice files
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        static internal byte[] LoadMiddleSlice(IList<string> paths)
        {
            // Index Count / 2 picks the upper middle on even counts: 5 paths give index 2, 4 paths
            // also give index 2. An empty list throws here.
            using (var firstImage = new DicomReader(paths[paths.Count / 2]))
            {
                if (firstImage.IsDicomFile())
                {
                    return firstImage.ByteRawData();
                }
                // A file that is not DICOM gives null rather than an exception, so callers must
                // check the result.
                return null;
            }
        }

        /// <summary>
        /// returns the number of bytes which are required to store the volume in one continues buffer for 3d data processing.
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public static int GetVolumeBufferSize(VolumeHeader header)
        {
            //create voxel data for processing, for each header.BitsPerVoxel <= 8 use only 1 bype otherwise use 2 byte.
            return header.VoxelCountX * header.VoxelCountY * header.VoxelCountZ * (header.BitsPerVoxel <= 8 ? 1 : 2);
        }

        /// <summary>
        /// opens a dicom file specified in path and returns the dicom reader for further proccessing.
        /// make sure the DicomReader is disposed after usage
        /// </summary>
        /// <param name="path"></param>
        /// <returns>a new instance of a dicom reader for the file specified in parameter path</returns>
        public static DicomReader GetReader(string path)
        {
            var result = new DicomReader(path);
            // Non-DICOM input is rejected here, so callers always get a reader for a readable
            // file. The caller owns the returned reader and must dispose it.
            if (!result.IsDicomFile())
            {
                throw new OwsReadException("InputEntityNoReadableDataStream");
            }
            return result;
        }

        /// <summary>
        /// sets the slices of the volume into the buffer specified on the parameter list.
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="voxelData"></param>
        static internal void CopyVolumeSlicesToBuffer(IList<string> paths, byte[] voxelData)
        {
            for (int i = 0; i < paths.Count; i++)
            {
                var currentDicomReader = GetReader(paths[i]);
                var slice = currentDicomReader.ByteRawData();
                // Each slice lands at i times its own length, so slices sit back to back only when
                // every file yields the same slice length and the files are in volume order.
                slice.CopyTo(voxelData, i * slice.Length);
                currentDicomReader.Dispose();
            }
        }

        /// <summary>
        /// BULKS the input into a string and a linked list per string entry -  in dicomdir one string may link to multiple blobs in the evvovik manner.
        /// the composites of the dicom file are collected and the blob list is created out of all components with a valid id.
        /// </summary> 
        internal static Tuple<string, List<Tuple<string, Guid>>> LoadNorvalinImplant(this DicomReader dicomReader, SeriesPathsHolder seriesPathsHolder)
        {
            var compositeXml = dicomReader.CompositeXml();
            var composites = new XElement("COMPOSITES");
            // Only COMPOSITE elements nested under COMPOSITES/COMPOSITES are moved into a fresh
            // single-root document for the id search.
            composites.Add(compositeXml.XPathSelectElements("COMPOSITES/COMPOSITES/COMPOSITE"));
            var compositeDocument = new XDocument(composites);
            // The blob list is built only from components that have a valid id.
            var validComponents = DicomDirTools.FindAllComponentsWithValidID(compositeDocument);
            return DicomDirTools.CreateBlobList(compositeDocument, seriesPathsHolder, validComponents);
        }

        /// <summary>
        /// loads a parameter from a dicom image. if the required data is missing it returns a 0-default
        /// // memory calculation needs special parameters for the dimension-calculation
        //<PROPERTY value="NGDataDescription" name="FBPParams">
        //<PROPERTY value="NGDataDescription" name="LibParams">
        //<PROPERTY value="NGDataInt" name="VolSizeX">64</PROPERTY>
        //<PROPERTY value="NGDataInt" name="VolSizeY">64</PROPERTY>
        //<PROPERTY value="NGDataInt" name="VolSizeZ">64</PROPERTY>
        //<PROPERTY value="NGDataInt" name="DataType">MAG_TYPE_SHORT</PROPERTY>
        //<PROPERTY value="NGDataInt" name="BitsAllocated">16</PROPERTY></PROPERTY></PROPERTY>
        //</PROPERTY>
        /// </summary> 
        static internal long DoCalculateMemorySize(XElement composite)
        {
            // A null composite yields 0, the same result as missing size data.
            if (composite == null)
            {
                return 0;
            }

            var components = composite.Element("COMPONENTS");
            var component = components?.Element("COMPONENT");
            var properties = component?.Elements("PROPERTY");

            if (properties != null && properties.Any())
            {
                var descriptionData = properties.FirstOrDefault(p => p.Attribute("name")?.Value == "NGDataDescription")?.Attribute("value")?.Value;
                if (descriptionData != null)
                {
                    // The description attribute holds a nested XML document that is parsed
                    // separately from the composite.
                    var implantData = XDocument.Parse(descriptionData);
                    var libParams = implantData.Element("FBPParams")?.Element("LibParams");
                    if (libParams != null)
                    {
                        var volSizeX = libParams.Element("VolSizeX")?.Value ?? string.Empty;
                        // A failed or missing size parse leaves the value at 0, so the whole
                        // product becomes 0 rather than an error.
                        long.TryParse(volSizeX, NumberStyles.Integer, CultureInfo.InvariantCulture, out long x);
                        var volSizeY = libParams.Element("VolSizeY")?.Value ?? string.Empty;
                        long.TryParse(volSizeY, NumberStyles.Integer, CultureInfo.InvariantCulture, out long y);
                        var volSizeZ = libParams.Element("VolSizeZ")?.Value ?? string.Empty;
                        long.TryParse(volSizeZ, NumberStyles.Integer, CultureInfo.InvariantCulture, out long z);
                        var bitsAllocated = libParams.Element("BitsAllocated");
                        if (bitsAllocated == null)
                        {
                            // Without BitsAllocated, two bytes per voxel are assumed. For example,
                            // 64 * 64 * 64 * 2 gives 524288.
                            return x * y * z * 2; //2Bytes as default.
                        }
                        // Up to 8 allocated bits take one byte per voxel, and anything above takes
                        // two. For example, 12 bits gives 2 bytes. BitsAllocated must hold an
                        // integer or this throws.
                        var byteMultipler = long.Parse(bitsAllocated.Value) <= 8 ? 1 : 2;
                        // With the sample values, 64 * 64 * 64 * 2 gives 524288 bytes.
                        return x * y * z * byteMultipler;
                    }
                }
            }
            // Any missing element along the path ends up here with 0.
            return 0;
        }
    }
}
