/*
 * Lists classifications for media objects, each with an explicit integer from 0 to 31; changing a
 * number changes which member an existing integer maps to.
 */
namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// The classification of a media object.
    /// </summary>
    public enum MediaClassification
    {
        /// <summary>
        /// Void is 0, the value a default-initialized MediaClassification takes.
        /// </summary>
        Void = 0,
        ExtraoralXRay = 1,
        ExtraoralXRayOPG = 2,
        ExtraoralXRayCeph = 3,
        ExtraoralXRayCephLateral = 4,
        ExtraoralXRayCephAP = 5,
        ExtraoralXRayCephPA = 6,
        ExtraoralXRayTransversal = 7,
        ExtraoralXRayLongitudinal = 8,
        ExtraoralXRayAxial = 9,
        ExtraoralXRayCoronal = 10,
        ExtraoralXRaySagittal = 11,
        ExtraoralXRayBitewing = 12,
        ExtraoralXRayTMJ = 13,
        ExtraoralXRaySinus = 14,
        ExtraoralXRayVolume = 15,
        ExtraoralMRVolume = 16,
        ExtraoralPhoto = 17,
        ExtraoralPhotoStatus = 18,
        ExtraoralVideo = 19,
        /// <summary>
        /// Intraoral members take 20 to 26, right after the extraoral block from 1 to 19.
        /// </summary>
        IntraoralXRay = 20,
        IntraoralXRayStatus = 21,
        IntraoralXRayBitewing = 22,
        IntraoralXRayEndoSequence = 23,
        IntraoralPhoto = 24,
        IntraoralPhotoStatus = 25,
        IntraoralVideo = 26,
        /// <summary>
        /// Members from 27 on carry neither an extraoral nor an intraoral prefix.
        /// </summary>
        Photo = 27,
        AcceptanceTest = 28,
        ConstancyTest = 29,
        Service = 30,
        Planning = 31
    }
}
