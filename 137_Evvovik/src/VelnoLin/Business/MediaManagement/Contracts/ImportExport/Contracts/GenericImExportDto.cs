/*
 * Pairs a medical-data XML string with named file contents; the constructor rejects bad file keys,
 * and both properties can be set only there.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class GenericImExportDto
    {
        public GenericImExportDto(string medicalDataXml, IDictionary<string, byte[]> fileContents)
        {
            // Any null or empty key, or one containing a slash such as "img/a.png", throws, while
            // "a.png" passes.
            if (fileContents.Any(fileContent => string.IsNullOrEmpty(fileContent.Key) || fileContent.Key.Contains("/")))
            {
                throw new Tools.Exceptions.OwsInvalidDataException("GenericImExportDto key has invalid key");
            }
            MedicalDataXml = medicalDataXml;
            FileContents = fileContents;
        }

        public string MedicalDataXml { get; private set; }

        public IDictionary<string, byte[]> FileContents { get; private set; }
    }
}
