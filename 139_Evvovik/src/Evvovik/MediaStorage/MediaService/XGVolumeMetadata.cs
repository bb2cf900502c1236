/*
 * Builds a volume header from an XML string by reading grid dimensions, voxel spacing and bit
 * depths through XPath. GetStringValue fetches each element's content, and GetIntValue or
 * GetDoubleValue parse it with the invariant culture, giving null when the element is missing or
 * not numeric.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.MediaStorage.MediaService
{
    public class XGVolumeMetadata
    {
        /// <summary>
        /// Builds the volume header from the FBP params XML
        /// </summary>
        public static VolumeHeader BuildVolumeHeader(string fbpParamsXml)
        {
            int X = 0;
            int Y = 0;
            int Z = 0;
            double dx = 0;
            double dy = 0;
            double dz = 0;
            int bitsstored = 0;
            int bitsallocated = 0;
        
            // A null argument throws here, since StringReader rejects null.
            XPathDocument props = new XPathDocument(new StringReader(fbpParamsXml));

            // Missing or non-numeric sizes become 0 through GetValueOrDefault, so a zero-sized
            // header is returned rather than an error.
            X = GetIntValue("/FBPParams/LibParams/VolSizeX", props).GetValueOrDefault();
            Y = GetIntValue("/FBPParams/LibParams/VolSizeY", props).GetValueOrDefault();
            Z = GetIntValue("/FBPParams/LibParams/VolSizeZ", props).GetValueOrDefault();

            dx = GetDoubleValue("/FBPParams/LibParams/VoxelSizeX", props).GetValueOrDefault();
            dy = GetDoubleValue("/FBPParams/LibParams/VoxelSizeY", props).GetValueOrDefault();
            dz = GetDoubleValue("/FBPParams/LibParams/VoxelSizeZ", props).GetValueOrDefault();

            // Bit depths default differently: an empty LibParams yields 12 bits stored in 16
            // allocated.
            bitsstored = GetIntValue("FBPParams/LibParams/BitsStored", props) ?? 12;
            bitsallocated = GetIntValue("FBPParams/LibParams/BitsAllocated", props) ?? 16;
            
            return new VolumeHeader(X, Y, Z, dx, dy, dz, bitsallocated, bitsstored);
        }
        private static string GetStringValue(string xpath, XPathDocument docProperties)
        {
           
            XPathNavigator node = docProperties.CreateNavigator().SelectSingleNode(xpath);
            if (node != null)
            {
                // For a plain numeric element, InnerXml is just its text; nested child markup
                // would make the later parse fail and yield null.
                return node.InnerXml;
            }

            return null;
        }

        private static double? GetDoubleValue(string xpath, XPathDocument docProperties)
        {
            // The invariant culture makes "0.5" parse with a dot separator on any server locale.
            return double.TryParse(GetStringValue(xpath, docProperties), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var ret) ? ret : (double?)null;
        }

        private static int? GetIntValue(string xpath, XPathDocument docProperties)
        {
            return int.TryParse(GetStringValue(xpath, docProperties), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out var ret) ? ret : (int?)null;
        }
    }
}
