/*
 * Holds the data for one import: a medical-data XML string, named file contents and named stream
 * chunks, all fixed in readonly fields at construction and exposed through getters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class GenericImportDto
    {
        private readonly string _medicalDataXml;
        private readonly IDictionary<string, byte[]> _fileContents;
        private readonly IDictionary<string, Stream> _chunks;

        public GenericImportDto(string medicalDataXml, IDictionary<string, byte[]> fileContents, IDictionary<string, Stream> chunks)
        {
            // Keys of fileContents must be non-empty and slash-free, so "x/y.bin" throws while
            // "y.bin" passes; the chunks keys get no such check.
            if (fileContents.Any(fileContent => string.IsNullOrEmpty(fileContent.Key) || fileContent.Key.Contains("/")))
            {
                throw new OwsInvalidDataException("GenericImportDto key has invalid key");
            }

            _medicalDataXml = medicalDataXml;
            _fileContents = fileContents;
            _chunks = chunks;
        }

        public string MedicalDataXml => _medicalDataXml;

        public IDictionary<string, byte[]> FileContents => _fileContents;
        
        public IDictionary<string, Stream> Chunks => _chunks;
    }
}
