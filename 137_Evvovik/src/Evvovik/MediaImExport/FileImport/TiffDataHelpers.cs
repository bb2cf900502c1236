/*
 * Reads patient and creation-date metadata from a list of FreeImage TIFF tags. It draws on two
 * sources: standard TIFF tags such as DocumentName and DateTime, and device plugin data parsed
 * through NgDevicePluginData. For patient data, the tag values are filled first and the plugin
 * data only fills fields that are still null. Plugin dates go through TryBuildDateTime, which
 * accepts only dash-separated year-month-day strings. Creation dates have separate tag and plugin
 * methods, and the caller chooses between them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using Evvovik.MediaStorage;

namespace Evvovik.MediaImExport.FileImport
{
    public class TiffDataHelpers
    {
        #region Patient

        /// <summary>
        /// Returns null when neither source supplies a last name; sex is always Undiscretionary,
        /// and a birthdate equal to dateStart counts as absent.
        /// </summary>
        internal static PatientImportInfo? GetPatientInfo(List<FreeImageTiffTag> tiffTags)
        {
            string firstName = null;
            string lastName = null;
            DateTime? birthdate = null;

            FillPatientFromTag(tiffTags, ref firstName, ref lastName, ref birthdate);
            // Must run after FillPatientFromTag, because it fills only the fields still null, so
            // the tag values win.
            FillPatientFromPluginData(tiffTags, ref firstName, ref lastName, ref birthdate);

            var dateStart = new DateTime(1900, 1, 1);
            if (birthdate.HasValue && birthdate == dateStart)
                birthdate = null;


            if (string.IsNullOrEmpty(lastName))
                return null;

            return new PatientImportInfo(firstName, lastName, birthdate, Sex.Undiscretionary);
        }

        internal static void FillPatientFromTag(List<FreeImageTiffTag> tiffTags, ref string firstName, ref string lastName, ref DateTime? birthdate)
        {
            // DocumentName is expected as last@first or last@first@date; a missing tag gives an
            // empty array, and any other part count matches no case and leaves every field
            // untouched.
            var patientDeepData = FreeImageReader.GetTiffTagAsString(tiffTags, "DocumentName")?.Split(new[] { '@' }) ?? new string[] { };

            switch (patientDeepData.Length)
            {
                case 2:
                    {
                        // Blank or whitespace parts leave the ref value unchanged, so it stays
                        // null for the plugin fallback.
                        if (!string.IsNullOrWhiteSpace(patientDeepData[0]))
                            lastName = patientDeepData[0];
                        if (!string.IsNullOrWhiteSpace(patientDeepData[1]))
                            firstName = patientDeepData[1];
                    }
                    break;
                case 3:
                    {
                        if (!string.IsNullOrWhiteSpace(patientDeepData[0]))
                            lastName = patientDeepData[0];
                        if (!string.IsNullOrWhiteSpace(patientDeepData[1]))
                            firstName = patientDeepData[1];
                        // The date uses colon separators and invariant parsing; parsed dates in
                        // the year 1880 are discarded.
                        if (DateTime.TryParseExact(patientDeepData[2], "yyyy:MM:dd", NumberFormatInfo.InvariantInfo, DateTimeStyles.None, out var dateTag))
                            if (dateTag.Year != 1880)
                                birthdate = dateTag;
                    }
                    break;
            }
        }

        internal static void FillPatientFromPluginData(List<FreeImageTiffTag> tiffTags, ref string firstName, ref string lastName, ref DateTime? birthdate)
        {
           // The Patient section is treated as a string dictionary by TryReadNonEmptyTag below.
           var patientData = new NgDevicePluginData(ConvertTools.GetNgProperties(tiffTags).NgDevicePluginData).Patient;

            firstName = firstName ?? TryReadNonEmptyTag(patientData, "firstname");
            lastName = lastName ?? TryReadNonEmptyTag(patientData, "lastname");
            // A plugin birthdate is accepted only if TryBuildDateTime validates it, so its year is
            // always after 1900.
            birthdate = birthdate ?? TryBuildDateTime(TryReadNonEmptyTag(patientData, "birthdate"));
        }

        #endregion

        #region Date

        internal static DateTime? GetCreationDateFromTag(List<FreeImageTiffTag> tiffTags)
        {
            // Expects the TIFF layout yyyy:MM:dd HH:mm:ss exactly; a missing tag or any other
            // format returns null.
            var deliverDate = FreeImageReader.GetTiffTagAsString(tiffTags, "DateTime");
            if (deliverDate != null && DateTime.TryParseExact(deliverDate, "yyyy:MM:dd HH:mm:ss", NumberFormatInfo.InvariantInfo, DateTimeStyles.None, out var dateTag))
                return dateTag;

            return null;
        }

        internal static DateTime? GetCreationDateFromPluginData(List<FreeImageTiffTag> tiffTags)
        {
            // The taketime value goes through TryBuildDateTime, so only the date is kept and the
            // time of day is midnight.
            return TryBuildDateTime(TryReadNonEmptyTag(new NgDevicePluginData(ConvertTools.GetNgProperties(tiffTags).NgDevicePluginData).Image, "taketime"));
        }

        /// <summary>
        /// A missing key or a whitespace value both give null, which lets callers chain the result
        /// with ??.
        /// </summary>
        private static string TryReadNonEmptyTag(IDictionary<string, string> metaData, string tagName)
        {
            if (!metaData.ContainsKey(tagName))
                return null;
            return !string.IsNullOrWhiteSpace(metaData[tagName]) ? metaData[tagName] : null;
        }

        /// <summary>
        /// Requires exactly three dash-separated parts of lengths 4, 2 and 2 that parse as
        /// integers; for example "1999-13-01" passes the shape checks but is then rejected because
        /// the month exceeds 12.
        /// </summary>
        private static DateTime? TryBuildDateTime(string serializedDate)
        {
            var tagParts = serializedDate?.Split(new[] { '-' });

            if (tagParts != null
                && tagParts.Length == 3
                && tagParts[0].Length == 4
                && tagParts[1].Length == 2
                && tagParts[2].Length == 2
                && int.TryParse(tagParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int year)
                && int.TryParse(tagParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int month)
                && int.TryParse(tagParts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int day)
                && year > 1900)
            {
                // Years after the current year are rejected, as are years of 1900 or
                // earlier. The month is checked before DaysInMonth, which would throw for an
                // out-of-range month.
                if (year > DateTime.Now.Year || month <= 0 || month > 12 || day <= 0 || day > DateTime.DaysInMonth(year, month))
                    return null;

                // The result always has a zero time of day.
                return new DateTime(year, month, day);
            }

            // Reached for null input, a wrong part count or length, a non-numeric part, or a year
            // of 1900 or earlier.
            return null;
        }

        #endregion
    }
}
