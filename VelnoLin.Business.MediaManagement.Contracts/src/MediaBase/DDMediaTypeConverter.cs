using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Maps the classic take type of an image (type and regio, e.g. "XI36", "XP") to the logical name
    /// of its media type.
    /// </summary>
    public static class DDMediaTypeConverter
    {
        /// <summary>
        /// The logical media type name for a classic take type; null for an unknown or missing type.
        /// Intraoral ("XI"), panorama ("XP"), cephalometric ("XC"), scanned ("XS") x-ray images and
        /// volumes ("XV") map to their x-ray types, intraoral camera images ("VI") to intraoral photos
        /// and the other video types ("VF", "VC", "VX") to colour photos. The x-ray program
        /// (<paramref name="xRayParams"/>) only refines panoramas: a bitewing program ("BW" in its
        /// name) gives the bitewing panorama type.
        /// </summary>
        public static string TryGetLogicalNameForClassicTakeType(string classicTakeType, string xRayParams)
        {
            var type = ClassicTakeTypeHelper.SanitizeTakeTypePart(ClassicTakeTypeHelper.GetType(classicTakeType));
            switch (type)
            {
                case "XI":
                    return "XRay2D.Intraoral";
                case "XP":
                    return xRayParams != null && xRayParams.ToUpperInvariant().Contains("BW")
                        ? "XRay2D.Extraoral.Panorama.BW"
                        : "XRay2D.Extraoral.Panorama";
                case "XC":
                    return "XRay2D.Extraoral.Ceph";
                case "XS":
                    return "XRay2D.Scan";
                case "XV":
                    return "XRay3D.Volume";
                case "VI":
                    return "Image2D.Intraoral";
                case "VF":
                case "VC":
                case "VX":
                    return "Image2D.ColorPhoto";
                default:
                    return null;
            }
        }
    }
}
