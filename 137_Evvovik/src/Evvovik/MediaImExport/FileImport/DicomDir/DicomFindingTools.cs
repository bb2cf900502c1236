using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    /// <summary>
    /// Generator for FindingImportInfo from Dicom <see cref="DicomReader"/>s.
    /// </summary>
    public abstract class DicomFindingTools
    {
        /// <summary>
        /// Gets findings from the imageXml or as a fallback from the imageComments tag.
        /// </summary>
        /// <param name="dicomReader">The dicom reader that holds the dicom file.</param>
        /// <param name="mediaBaseModelGuid">The media base model guid.</param>
        /// <returns></returns>
        public static IReadOnlyCollection<FindingImportInfo> GetFindings(DicomReader dicomReader, Guid mediaBaseModelGuid)
        {
            // The image XML wins whenever it yields at least one finding; the image comment is
            // read only when the XML gives none, so the two sources never mix.
            var findingsList = RetrieveDiagnosisText(dicomReader.ImageXml()) 
                               ?? GetFromFallback(dicomReader.DicomStudy.ImageComments);

            // Null, not an empty list, means neither source had a finding.
            if (findingsList == null) return null;

            var doctorLastName = dicomReader.DicomMediaInfo.ReferringPhysiciansName;

            if (string.IsNullOrWhiteSpace(doctorLastName))
                doctorLastName = "Unknown Doctor";

            // One doctor instance is shared by every finding created from this file.
            var doctor = new UserImportInfo()
            {
                Degree = "Dr.",
                FirstName = string.Empty,
                LastName = doctorLastName
            };

            // Each tuple holds the finding text first and the anatomic regions second, matching
            // the parameter order of CreateFinding.
            return findingsList.Select(tuple => CreateFinding(tuple.Item1, tuple.Item2, doctor, mediaBaseModelGuid))
                .ToList();
        }

        /// <summary>
        /// Gets results from the fallback comments section.
        /// </summary>
        /// <param name="fallBackComment">The image comments string.</param>
        /// <returns></returns>
        private static List<Tuple<string, string>> GetFromFallback(string fallBackComment)
        {
            // A blank or whitespace-only comment counts as no finding, so the caller can return
            // null.
            if(!string.IsNullOrWhiteSpace(fallBackComment))
                return new List<Tuple<string, string>>() { Tuple.Create(fallBackComment, string.Empty) };

            return null;
        }

        /// <summary>
        /// Retrieves finding texts and anatomic regions from the image xml element.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <returns></returns>
        private static List<Tuple<string, string>> RetrieveDiagnosisText(XContainer xmlElement)
        {
            var result = new List<Tuple<string, string>>();

            foreach (var diagnosisElement in xmlElement.Elements("DIAGNOSIS"))
            {
                // This value is read before the inner content is parsed, so a diagnosis that is
                // skipped later still pays for the lookup.
                var anatomicRegions = diagnosisElement.SaveAttribute("anatomicRegions").Value;

                // The diagnosis element's text is itself XML; when it does not parse, that
                // diagnosis is skipped and the rest still count.
                var diagnosisInnerXDoc = diagnosisElement.Value.SaveParse();

                if (diagnosisInnerXDoc == null) continue;

                var appearanceTags = diagnosisInnerXDoc.Elements("APPEARANCE").Elements("TEXTBOX");
                if(!appearanceTags.Any()) continue;

                // Only the first TEXTBOX under APPEARANCE supplies the text; any further text
                // boxes are ignored.
                var findings = appearanceTags.First().Attribute("text");
                if(findings == null) continue;

                result.Add(Tuple.Create(findings.Value, anatomicRegions));
            }

            // Returning null rather than an empty list is what triggers the image comment fallback
            // in GetFindings.
            if(!result.Any()) return null;

            return result;
        }

        /// <summary>
        /// Create a FindingImportInfo. All properties are set.
        /// </summary>
        /// <param name="findingString">The finding string.</param>
        /// <param name="anatomicRegionString">The anatomic region string.</param>
        /// <param name="mediaBaseModelGuid">The media base model guid.</param>
        /// <param name="doctor">The responsible doctor.</param>
        /// <returns></returns>
        private static FindingImportInfo CreateFinding(string findingString, string anatomicRegionString, UserImportInfo doctor, Guid mediaBaseModelGuid)
        {
            // The creation time is local time taken at import, not a time read from the image.
            return new FindingImportInfo()
            {
                Description = findingString,
                AnatomicRegions = anatomicRegionString,
                ResponsibleDoctor = doctor,
                AssociatedMedia = mediaBaseModelGuid,
                CreationTimeStamp = DateTime.Now
            };
        }
    }
}
