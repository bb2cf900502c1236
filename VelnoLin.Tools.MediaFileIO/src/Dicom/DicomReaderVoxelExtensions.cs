using System.Globalization;
using System.Linq;

namespace VelnoLin.Tools.MediaFileIO
{
    public static class DicomReaderVoxelExtensions
    {
        /// <summary>
        /// Voxel size X, Y, Z (mm) from DICOM text values: PixelSpacing ("row\column") wins over
        /// ImagerPixelSpacing, SliceThickness gives Z. With a <paramref name="dicomReader"/>, its values
        /// are used where a text value is missing. A missing or unparsable size is 1.0.
        /// </summary>
        public static double[] TryGetVoxelSize(this DicomReader dicomReader, string pixelSpacing, string imagerPixelSpacing, string sliceThickness)
        {
            var fromReader = dicomReader?.GetVoxelSize();
            var spacing = ParseValues(pixelSpacing) ?? ParseValues(imagerPixelSpacing);
            var thickness = ParseValues(sliceThickness);
            return new[]
            {
                spacing != null && spacing.Length > 1 ? spacing[1] : fromReader?[0] ?? 1.0,
                spacing != null && spacing.Length > 0 ? spacing[0] : fromReader?[1] ?? 1.0,
                thickness != null && thickness.Length > 0 ? thickness[0] : fromReader?[2] ?? 1.0
            };
        }

        private static double[] ParseValues(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var parts = text.Split('\\');
            var values = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]) || values[i] <= 0)
                    return null;
            }
            return values;
        }
    }
}
