using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Groups of media classifications that are shown and filtered together. Each call gives a
    /// new list, which the caller may change.
    /// </summary>
    public static class MediaClassificationSets
    {
        /// <summary>The intraoral X-ray images: single, status, bitewing, periapical, occlusal and endo images.</summary>
        public static List<MediaClassification> GetIntraoralXRaySet()
        {
            return new List<MediaClassification>
            {
                MediaClassification.IntraoralXRay,
                MediaClassification.IntraoralXRayStatus,
                MediaClassification.IntraoralXRayBitewing,
                MediaClassification.IntraoralXRayEndoSequence,
                MediaClassification.IntraoralImage,
                MediaClassification.BitewingImage,
                MediaClassification.PeriapicalImage,
                MediaClassification.OcclusalImage,
                MediaClassification.EndoPA,
            };
        }

        /// <summary>The photos: extraoral and intraoral photos, camera images and the treatment photos.</summary>
        public static List<MediaClassification> GetPhotoSet()
        {
            return new List<MediaClassification>
            {
                MediaClassification.ExtraoralPhoto,
                MediaClassification.ExtraoralPhotoStatus,
                MediaClassification.IntraoralPhoto,
                MediaClassification.IntraoralPhotoStatus,
                MediaClassification.Photo,
                MediaClassification.IntraoralCameraImage,
                MediaClassification.EndoPhoto,
                MediaClassification.ImplantPhoto,
                MediaClassification.OrthoPhoto,
            };
        }
    }
}
