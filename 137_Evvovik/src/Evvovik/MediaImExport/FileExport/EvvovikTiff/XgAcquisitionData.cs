/*
 * Carries the values a gatherer pulls from raw acquisition info to the TIFF converter, exposed
 * through getters only.
 */
using System.Xml.Linq;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff
{
    internal class XgAcquisitionData
    {
        private readonly string xRayParams;
        private readonly string autoCorr;
        private readonly string make;
        private readonly string sw;
        private readonly string hw;
        /// <summary>
        /// The reference never changes, but the converter adds child elements to this element while
        /// building tags.
        /// </summary>
        private readonly XElement extensionTag;

        public XgAcquisitionData(string xRayParams, string autoCorr, string make, string sw, string hw, XElement extensionTag)
        {
            this.xRayParams = xRayParams;
            this.autoCorr = autoCorr;
            // Only Make is normalized here, so blank text becomes null and the "Evvovik" default
            // applies. The other strings are stored exactly as given.
            this.make = string.IsNullOrWhiteSpace(make) == false ? make : null;
            this.sw = sw;
            this.hw = hw;
            this.extensionTag = extensionTag;
        }

        /// <summary>
        /// Used when no gatherer fits. Each call makes a new EXTENSION element, so additions during
        /// one export do not reach another. The converter's defaults then fill Make, Model and
        /// Software.
        /// </summary>
        public static XgAcquisitionData Empty()
        {
            var result = new XgAcquisitionData(
                xRayParams: null,
                autoCorr: null,
                make: null,
                sw: null,
                hw: null,
                extensionTag: new XElement(@"EXTENSION"));
            return result;
        }

        public string XRayParams => xRayParams;

        public string AutoCorr => autoCorr;

        public string Make => make;

        public string Sw => sw;

        public string Hw => hw;

        public XElement ExtensionTag => extensionTag;
    }
}
