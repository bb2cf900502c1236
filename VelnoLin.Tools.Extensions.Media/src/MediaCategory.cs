namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// The category of a media object. The first values keep the numbers of the API contract.
    /// </summary>
    public enum MediaCategory
    {
        /// <summary>
        /// Each value is numbered explicitly, so adding or moving a member leaves the numbers of
        /// all the others unchanged.
        /// </summary>
        RasterImage = 0,

        VectorImage = 1,

        Scan = 2,

        Volume = 3,

        VolumeSequence = 4,

        Extension = 5,

        Mesh = 6,

        TextureSequence = 7,

        Report = 8,

        VideoSequence = 9,

        Audio = 10,

        Protocol = 11,

        Documentation = 12,

        Blob = 13,

        Surface = 14,

        ToOws = 15,

        /// <summary>
        /// None is 16, not 0: an unset field or default(MediaCategory) reads as RasterImage, not as
        /// None or Unknown.
        /// </summary>
        None = 16,

        Original = 17,

        Preview = 18,

        Uncommitted = 19,

        Library = 20,

        Recycled = 21,

        Accounting = 22,

        Obsolete = 23,

        Temporary = 24,

        Archive = 25,

        Teaching = 26,

        Deleted = 27,

        ThirdParty = 28,

        PreModified = 29,

        Anonymous = 30,

        TeaserImage = 31,

        Unknown = 32,

        App = 33,

        AV = 34,

        Diagram = 35,

        Image = 36,

        Folder = 37,

        Map = 38,

        Pdf = 39,

        Slides = 40,

        Sheet = 41,

        Site = 42,

        Site2 = 43,

        Text = 44,

        Vector = 45,

        Video = 46,

        Web = 47,

        Modality = 48,

        ImageVolume = 49,

        VolumeData = 50,

        Dicom = 51,

        ThreeDimensional = 52,

        XRay = 53,

        Photo = 54,

        ExternalFile = 55,

        CE = 56,

        Other = 57
    }
}
