using System;
using System.Globalization;
using System.Linq;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>Formats values as DICOM value representations.</summary>
    public static class DicomVRConverter
    {
        /// <summary>A DT value: "yyyyMMddHHmmss.ffffff".</summary>
        public static string GenerateDicomDateTime(DateTime value)
        {
            return value.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
        }

        /// <summary>A DA value: "yyyyMMdd".</summary>
        public static string GenerateDicomDate(DateTime value)
        {
            return value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>Parses a DA value ("yyyyMMdd", also "yyyy.MM.dd"); null for empty or malformed text.</summary>
        public static DateTime? ParseDicomDate(string value)
        {
            var text = value?.Trim().Replace(".", string.Empty);
            if (string.IsNullOrEmpty(text) || text.Length < 8)
                return null;
            return DateTime.TryParseExact(text.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var result) ? result : (DateTime?)null;
        }

        /// <summary>Parses a TM value ("HH", "HHmm", "HHmmss", optionally ".ffffff") as a time on 0001-01-01; null for empty or malformed text.</summary>
        public static DateTime? ParseDicomTime(string value)
        {
            var text = value?.Trim().Replace(":", string.Empty);
            if (string.IsNullOrEmpty(text))
                return null;
            var main = text.Split('.')[0];
            if (main.Length < 2 || main.Length > 6 || main.Length % 2 != 0 || !main.All(char.IsDigit))
                return null;
            int hours = int.Parse(main.Substring(0, 2), CultureInfo.InvariantCulture);
            int minutes = main.Length >= 4 ? int.Parse(main.Substring(2, 2), CultureInfo.InvariantCulture) : 0;
            int seconds = main.Length >= 6 ? int.Parse(main.Substring(4, 2), CultureInfo.InvariantCulture) : 0;
            if (hours > 23 || minutes > 59 || seconds > 59)
                return null;
            return DateTime.MinValue.Add(new TimeSpan(hours, minutes, seconds));
        }

        /// <summary>Parses a DT value ("yyyyMMddHHmmss", optional fraction/offset ignored; at least the date); null otherwise.</summary>
        public static DateTime? ParseDicomDateTime(string value)
        {
            var text = value?.Trim();
            var date = ParseDicomDate(text);
            if (date == null)
                return null;
            var time = text.Length > 8 ? ParseDicomTime(new string(text.Substring(8).TakeWhile(c => c != '+' && c != '-').ToArray())) : null;
            return time == null ? date : date.Value + time.Value.TimeOfDay;
        }

        /// <summary>A TM value: "HHmmss".</summary>
        public static string GenerateDicomTime(DateTime value)
        {
            return value.ToString("HHmmss", CultureInfo.InvariantCulture);
        }
    }
}
