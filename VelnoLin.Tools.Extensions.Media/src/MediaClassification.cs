namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// The clinical classification of a media object. The first values keep the numbers of the API contract; Void (0) is the value of a field that was never set.
    /// </summary>
    public enum MediaClassification
    {
        /// <summary>
        /// Any check for "never set" must compare with Void; Unknown (138), Uncategorized (140) and
        /// NoMedia (245) are ordinary set values.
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

        IntraoralXRay = 20,

        IntraoralXRayStatus = 21,

        IntraoralXRayBitewing = 22,

        IntraoralXRayEndoSequence = 23,

        IntraoralPhoto = 24,

        IntraoralPhotoStatus = 25,

        IntraoralVideo = 26,

        Photo = 27,

        AcceptanceTest = 28,

        ConstancyTest = 29,

        Service = 30,

        Planning = 31,

        Order = 32,

        Clipboard = 33,

        OdfSimulation = 34,

        Diagnosis = 35,

        Report = 36,

        ToOws = 37,

        Unigraph = 38,

        Texture = 39,

        Mark = 40,

        EnergySubtraction = 41,

        Bright = 42,

        Queen12 = 43,

        RadioenergyCompare = 44,

        Endo = 45,

        Cds = 46,

        Auxiliary = 47,

        Aqua = 48,

        SlidingColor = 49,

        Sketch = 50,

        Bg = 51,

        Blend = 52,

        NonDicom = 53,

        Sb80 = 54,

        Df30 = 55,

        Ias = 56,

        Hdpix1 = 57,

        Clec = 58,

        Irb = 59,

        Sdac = 60,

        Mir = 61,

        Segmentation = 62,

        EndoPerio = 63,

        Grayscale = 64,

        Binary = 65,

        Edges = 66,

        Symmetric = 67,

        Darkness = 68,

        Colorized = 69,

        HLS = 70,

        Bumpers = 71,

        MP4 = 72,

        MP3 = 73,

        VideoBig = 74,

        Mp4RetouchedStoryboard = 75,

        VideoSD = 76,

        V3GPPSA = 77,

        AACEN = 78,

        OGGVorbis = 79,

        /// <summary>
        /// Member names keep their mixed casing (VIDEOGIF, Mp4RetouchedStoryboard, MP4), so
        /// Enum.Parse without ignoreCase must match the case exactly.
        /// </summary>
        VIDEOGIF = 80,

        VIDEOHERO = 81,

        MP4GoogleRetouched = 82,

        VIDEOPREVIEW = 83,

        VIDEODUR_SPRITESHEET = 84,

        VIDEOTHUMB_SMALL = 85,

        SRDUCK = 86,

        VIDEODUR_IMAGE = 87,

        ImageDuck = 88,

        AUX_VP8 = 89,

        Base = 90,

        OP_VIDEO = 91,

        SP_CMAF = 92,

        OP_AUDIO = 93,

        VIDEOTHUMB = 94,

        ANDROIDTHUMB = 95,

        MP3COVERART = 96,

        OriginalArtwork = 97,

        RenderSpecUuid = 98,

        CaptureIntendedResult = 99,

        GpuRetouch = 100,

        SrGpu = 101,

        CpuRetouch = 102,

        AuthenticityResult = 103,

        TiledLayers = 104,

        Desktop = 105,

        Tablet = 106,

        Laptop = 107,

        TV = 108,

        EPaper = 109,

        Phone = 110,

        SmartPhone = 111,

        OtherMobile = 112,

        OtherWearable = 113,

        Watch = 114,

        Media = 115,

        Warm = 116,

        Hot = 117,

        WhiteCollarWorkingTeacher = 118,

        WhiteCollarAdvertising = 119,

        ResidentialHealthCare = 120,

        Teen = 121,

        SoccerMom = 122,

        Student = 123,

        Retired = 124,

        Professional = 125,

        Kids = 126,

        Jocks = 127,

        HomemakerBlueCollar = 128,

        Housewives = 129,

        Geriatrics = 130,

        Diva = 131,

        CollegeStudentsLowerMiddle = 132,

        Butch = 133,

        BlueCollarWomen = 134,

        BlueCollarPool = 135,

        BlueCollarSingle = 136,

        BlueCollarService = 137,

        Unknown = 138,

        EliteProgressive = 139,

        Uncategorized = 140,

        Game = 141,

        Image = 142,

        Invite = 143,

        Link = 144,

        Location = 145,

        Message = 146,

        Messages = 147,

        Profile = 148,

        Programme = 149,

        Track = 150,

        Video = 151,

        Application = 152,

        Audio = 153,

        Book = 154,

        Document = 155,

        Draft = 156,

        Episode = 157,

        Event = 158,

        File = 159,

        Folder = 160,

        Identity = 161,

        Library = 162,

        /// <summary>
        /// Link2 and Link (144) are two values; parsing "Link" yields only 144.
        /// </summary>
        Link2 = 163,

        MediaGroup = 164,

        Movie = 165,

        Permission = 166,

        PublicServiceAnnouncement = 167,

        Publication = 168,

        Remote = 169,

        Role = 170,

        Season = 171,

        Series = 172,

        Statement = 173,

        Task = 174,

        XrayImage = 175,

        CephalometricImage = 176,

        CephalometricLateralImage = 177,

        CephalometricPosteriorAnteriorImage = 178,

        CarpusImage = 179,

        TmjImage = 180,

        SinusImage = 181,

        SegmentedPanoramicImage = 182,

        BitewingPanoramicImage = 183,

        ChildPanoramicImage = 184,

        TransversalImage = 185,

        Scanogram = 186,

        CephalometricAxialImage = 187,

        VolumeImage = 188,

        VolumeProjection = 189,

        PanoramicImage = 190,

        VideoFrame = 191,

        IntraoralCameraImage = 192,

        ScannedImage = 193,

        ModelScan = 194,

        IntraoralImage = 195,

        BitewingImage = 196,

        PeriapicalImage = 197,

        OcclusalImage = 198,

        ThreeD = 199,

        Pan = 200,

        CephLat = 201,

        CephPostAnt = 202,

        CephOPG = 203,

        OrthoPANX = 204,

        Plan = 205,

        ViewSet = 206,

        CadMeasurement = 207,

        Ambulatory = 208,

        AmbulatoryDocument = 209,

        Decay = 210,

        Dental = 211,

        DiagnosisDocument = 212,

        EndoPA = 213,

        EndoPhoto = 214,

        ImplantPhoto = 215,

        Ortho = 216,

        OrthoPhoto = 217,

        Panorama = 218,

        Radiology = 219,

        RadiographyXA = 220,

        Radiography = 221,

        AuxRawCurve = 222,

        VolumeLopoShot = 223,

        CalDataFoil = 224,

        RadiationMachine = 225,

        Cephalon = 226,

        FMX = 227,

        RasterImage = 228,

        Volume3D = 229,

        StlSurface = 230,

        Opg = 231,

        BitewingLeft = 232,

        /// <summary>
        /// BitewingLeft and BitewingRight (232, 233) and BwLeft and BwRight (249, 250) are distinct
        /// pairs, as are IntraoralXRayBitewing (22) and BitewingImage (196).
        /// </summary>
        BitewingRight = 233,

        Extraoral = 234,

        Sequence = 235,

        SingleImageRvg = 236,

        ManualRvg = 237,

        Cbct = 238,

        Ceph = 239,

        CephLeft = 240,

        CephRight = 241,

        Tsa = 242,

        ViewsetTemplate = 243,

        Cassette = 244,

        NoMedia = 245,

        Pin = 246,

        Robot = 247,

        OpgOrthopan = 248,

        BwLeft = 249,

        BwRight = 250,

        PerioSet = 251,

        PerioSequence = 252,

        PanCuspidSingleRight = 253,

        Volumetric = 254,

        CephLeftLat = 255,

        /// <summary>
        /// From CephPaLeft (256) on, the values no longer fit in a byte, so the enum cannot be
        /// narrowed to a byte-sized underlying type.
        /// </summary>
        CephPaLeft = 256,

        CephPaRight = 257,

        /// <summary>
        /// CephRightLat (258) is the highest value; a value cast from a larger integer is not a
        /// named member.
        /// </summary>
        CephRightLat = 258
    }
}
