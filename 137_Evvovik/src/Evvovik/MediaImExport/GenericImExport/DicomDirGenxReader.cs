/*
 * Builds a GenericImportDto from a composite XML document and the DICOM files of one series.
 * BuildGenxDto reads the MedicalDataXml property, maps the S4MedicalComponent id to a series UID,
 * and indexes that series' files by their object-model place together with their raw-data length.
 * Entries keyed "CHUNK_" become streams over one shared buffer sized to the largest entry; all
 * other entries are read at once into byte arrays. Null is returned when there is no usable
 * medical XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.FileImport.DicomDir;
using Evvovik.MediaImExport.GenericImExport.Import;

namespace Evvovik.MediaImExport.GenericImExport
{
    public abstract class DicomDirGenxReader
    {
        internal static GenericImportDto BuildGenxDto(SeriesPathsHolder seriesPathsHolder, XDocument compositeXml, int? medicalDataXmlHashCode)
        {
            var medicalDataXml = TryGetMedicalDataXml(compositeXml);
            if (medicalDataXml == null) return null;

            // Returns null when the caller's hash equals the hash of this XML string, so the same
            // content yields no DTO.
            if (medicalDataXmlHashCode != null && medicalDataXmlHashCode == medicalDataXml.GetHashCode()) return null;

            var paths = GetBlobPaths(seriesPathsHolder, compositeXml);
            var buffers = LoadBuffers(paths);

            // Max throws when no file carried a place tag, so at least one indexed entry is
            // required here.
            var bufferSize = buffers.Values.Max(it => it.Item2);
            var bufferHolder = new BufferHolder(bufferSize);

            var groups = buffers.ToLookup(it => it.Key.StartsWith("CHUNK_"));

            // Each callback reads its file's raw data into the destination supplied by
            // SharedBufferStream and reports the length recorded by LoadBuffers, not the length
            // actually copied.
            var fileStreamDict = groups[true].ToDictionary(it => it.Key, itValue => (Stream)new SharedBufferStream(bufferHolder, destination =>
            {
                using var reader = new DicomReader(itValue.Value.Item1);
                var buffer = reader.PrivRawDataArray() ?? Array.Empty<byte>();
                Array.Copy(buffer, 0, destination, 0, buffer.Length);
                return itValue.Value.Item2;
            }));

            var fileDataDict = groups[false].ToDictionary(itKey => itKey.Key, itValue =>
            {
                using var reader = new DicomReader(itValue.Value.Item1);
                return reader.PrivRawDataArray() ?? Array.Empty<byte>();
            });

            return new GenericImportDto(medicalDataXml, fileDataDict, fileStreamDict);
        }

        private static string TryGetMedicalDataXml(XDocument compositeXml)
        {
            var propertyElements = compositeXml.XPathSelectElement("//PROPERTY[@name='MedicalDataXml']");
            var medicalDataXml = (string)propertyElements?.Attribute("value");
            if (medicalDataXml == null)
            {
                return null;
            }

            // An XML document whose Filters element is empty counts as having no medical data.
            if (medicalDataXml == "<?xml version=\"1.0\" encoding=\"utf-8\"?><AnalyseParams><Filters></Filters></AnalyseParams>")
            {
                return null;
            }

            return medicalDataXml;
        }

        private static IList<string> GetBlobPaths(SeriesPathsHolder seriesPathsHolder, XDocument compositeXml)
        {
            var idOfS4MedicalComponent = (string)compositeXml.XPathSelectElement("//COMPONENT[@name='S4MedicalComponent']").Attribute("id");
            if (idOfS4MedicalComponent == null)
            {
                throw new InvalidDataException("GENX BLOBs missing");
            }

            // The component id is a GUID that must be turned into a DICOM UID before the series
            // paths can be looked up.
            var seriesUidOfAnalysis = DicomDirTools.GUIDtoUID(idOfS4MedicalComponent);
            return seriesPathsHolder.GetAllPathsBySeries(seriesUidOfAnalysis);
        }

        private static IDictionary<string, (string FilePath, int Length)> LoadBuffers(IList<string> paths)
        {
            var dict = new Dictionary<string, (string FilePath, int Length)>();
            foreach (var path in paths)
            {
                using var reader = new DicomReader(path);
                var key = reader.PrivObjectModelPlace();
                // Files without an object-model place tag are left out of the index.
                if (key == null) continue;

                // For example, "S4MedicalData//CHUNK_1" becomes "CHUNK_1", which BuildGenxDto then
                // sorts into the stream group.
                var objModelPlace = key.Replace("S4MedicalData//", string.Empty);

                if (dict.ContainsKey(objModelPlace))
                {
                    throw new InvalidDataException("Duplicate buffer indices");
                }

                // A missing length is stored as 0, and the value is cast to int.
                var length = reader.DicomEvvovik.PrivRawDataArrayLength ?? 0;
                dict.Add(objModelPlace, (path, (int)length));
            }

            return dict;
        }
    }
}
