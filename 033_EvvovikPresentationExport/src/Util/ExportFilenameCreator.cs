/*
 * Builds export file names and preview display names from an exportable image view. A file name
 * joins the patient's last and first name (taken from AnonymousPatient when anonymizing), the
 * workspace title and instance, the media descriptor and creation time, and for volume media the
 * frame type name. A positive item number is added in parentheses before the extension, and every
 * character invalid in a file name becomes '#'.
 */
using System;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.Export.Util
{
    static class ExportFilenameCreator
    {
        public static string CreateExportFilename(ExportableImageViewInfoExt exportableImageViewInfo, string extension, bool anonymize, int itemNumber)
        {
            var patient = anonymize ? (IPatientModel)new AnonymousPatient() : exportableImageViewInfo.MediaBase.RootNode.Patient;

            // The timestamp uses a 24-hour clock, so two exports of the same descriptor made in
            // the same second produce the same text.
            var mediaFrameTypeName = exportableImageViewInfo.MediaBase is IVolumeModel
                ? string.Format("{0}_{1}_{2}", exportableImageViewInfo.MediaDescriptorName, exportableImageViewInfo.MediaBase.CreationTimeStamp.ToString("yyyyMMdd_HHmmss"), exportableImageViewInfo.MediaFrameTypeName)
                : string.Format("{0}_{1}", exportableImageViewInfo.MediaDescriptorName,
                    exportableImageViewInfo.MediaBase.CreationTimeStamp.ToString("yyyyMMdd_HHmmss"));

            // An item number of zero or less leaves out the counter, while 3 makes the name end in
            // "(3)" followed by the extension. The extension is appended as given, with no dot
            // added.
            return itemNumber <= 0
                ? RemoveInvalidPathCharacters(string.Format("{0}_{1}_{2}({3})_{4}{5}",
                    patient.LastName,
                    patient.FirstName,
                    exportableImageViewInfo.WorkspaceTitle,
                    exportableImageViewInfo.WorkspaceInstance,
                    mediaFrameTypeName,
                    extension))
                : RemoveInvalidPathCharacters(string.Format("{0}_{1}_{2}({3})_{4}({5}){6}",
                patient.LastName,
                patient.FirstName,
                exportableImageViewInfo.WorkspaceTitle,
                exportableImageViewInfo.WorkspaceInstance,
                mediaFrameTypeName,
                itemNumber,
                extension));
        }

        /// <summary>
        /// Uses no patient data, so the result stays the same whether or not anonymizing is on.
        /// </summary>
        public static string CreateExportPreviewDisplayName(ExportableImageViewInfoExt exportableImageViewInfo)
        {
            return string.Format("{0}({1})_{2}",
                exportableImageViewInfo.WorkspaceTitle,
                exportableImageViewInfo.WorkspaceInstance,
                exportableImageViewInfo.ViewTitle);
        }

        private static string RemoveInvalidPathCharacters(string fileName)
        {
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            // Invalid characters are replaced, not dropped, so the length is kept, and a '/' in a
            // name or workspace title becomes '#'.
            return new string(fileName.Select(token => invalidFileNameChars.Contains(token) ? '#' : token).ToArray());
        }
    }
}
