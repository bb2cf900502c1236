using System.Text;

namespace VelnoLin.Tools.MediaFileIO
{
    public static class EncodingHelper
    {
        /// <summary>
        /// The encoding of the text fields of classic image files: the system's ANSI code page
        /// (Windows-1252 where the system has none, e.g. under Mono on Linux).
        /// </summary>
        public static Encoding GetCurrentEncoding()
        {
            try
            {
                var codePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
                if (codePage > 0 && codePage != 65001)
                    return Encoding.GetEncoding(codePage);
            }
            catch (System.ArgumentException)
            {
            }
            catch (System.NotSupportedException)
            {
            }
            return Encoding.GetEncoding(1252);
        }
    }
}
