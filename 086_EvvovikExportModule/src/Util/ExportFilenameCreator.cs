/*
 * Derives unique export file names. A readable name is built from patient, media and creation time
 * data, invalid characters are replaced, and a numeric suffix is added until the name is absent
 * from the caller's set of used names. Callers pass the same set for every item of one export, so
 * names stay distinct across the batch.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.ExportModule.ExportItemChooser;

namespace Evvovik.ExportModule.Util
{
    abstract class ExportFilenameCreator
    {
        internal static void SetFilename(ExportItemViewModel exportItemViewModel, SortedSet<string> usedFilenames, IExportOptionsViewModel exportOptions)
        {
            string baseFileName = GetNextAvailableFilename(CreateExportFilename(exportItemViewModel.ExportableImageViewInfo, exportOptions.Anonymize), usedFilenames);
            // Uniqueness is checked on the name without extension; the selected format's extension
            // is appended only after deduplication.
            exportItemViewModel.FileName = baseFileName + exportOptions.SelectedExportFormat.SupportedFormatExtension;
        }

        internal static string CreateExportFilename(ExportableImageViewInfoExt viewInfo, bool anonymize)
        {
            IPatientModel patientModel = ((IMediaBaseModel)viewInfo.MediaBase).RootNode.Patient;
            string fileNamePatientPart;
            if (anonymize)
            {
                fileNamePatientPart = "";
            }
            else
            {
                fileNamePatientPart = patientModel.LastName + " " + patientModel.FirstName + " ";
            }

            string fileNameVolumePart = viewInfo.MediaBase is IVolumeModel ? " " + viewInfo.MediaFrameTypeName : "";

            DateTime originDateTime = ((IMediaBaseModel)viewInfo.MediaBase).CreationTimeStamp;
            string createdDateTime = originDateTime.ToString("yyyy-MM-dd HH:mm");
            // The layout is last name, first name, descriptor, then a space and the frame type
            // name for volumes only, then the creation time as year-month-day hour:minute. With
            // anonymize, the patient part is empty and the name starts with the descriptor.
            string originalFileName = fileNamePatientPart + viewInfo.MediaDescriptorName + fileNameVolumePart + " " + createdDateTime;
            return originalFileName;
        }

        /// <summary>
        /// Gets the next available filename. Checks versions like <code>test.stl, test(1).stl, test(2).stl</code>.
        /// </summary>
        /// <param name="desiredFilename">The desired filename.</param>
        /// <param name="usedFilenames">The used filenames. Get updated with result.</param>
        /// <returns>The next available filename available.</returns>
        private static string GetNextAvailableFilename(object desiredFilename, SortedSet<string> usedFilenames)
        {
            string baseFileName = RemoveInvalidPathCharacters(desiredFilename);

            int filenameVersion = 1;
            // Example: if "a_b" and "a_b(1)" are already used, the loop tries "a_b(1)" and then
            // "a_b(2)", returns "a_b(2)" and adds it to the set.
            while (usedFilenames.Contains(baseFileName))
            {
                baseFileName = RemoveInvalidPathCharacters(desiredFilename) + "(" + filenameVersion++ + ")";
            }

            usedFilenames.Add(baseFileName);

            return baseFileName;
        }

        /// <summary>
        /// Replaces invalid file name characters and spaces with underscores.
        /// </summary>
        /// <param name="fileName">The string to remove the chars from.</param>
        /// <returns>The <paramref name="fileName"/> without any invalid path characters.</returns>
        private static string RemoveInvalidPathCharacters(object fileName)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars().Concat(" ");
            // The argument must be a string, since it is cast to a char sequence. A space is
            // appended to the invalid characters so spaces become underscores too, as does the
            // colon of the time part on Windows.
            return new string(((IEnumerable<char>)fileName).Select(token => invalidFileNameChars.Contains(token) ? '_' : token).ToArray());
        }
    }
}
