using System.Text;

namespace Evvovik.Sidexis.SlidaCore
{
    /// <summary>
    /// Holds the encoding of the current operating system.
    /// </summary>
    public class SlidaEncoding
    {
        /// <summary>
        /// Returns the OEM code page number, which differs between Windows installations.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private extern static int GetOEMCP();

        public SlidaEncoding()
        {
            // Read once per instance; a code page .NET cannot map makes GetEncoding throw here.
            Encoding = Encoding.GetEncoding(GetOEMCP());
        }
        /// <summary>
        /// Gets the encoding of the current operating system.
        /// </summary>
        public Encoding Encoding { get; }
    }
}
