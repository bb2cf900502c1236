namespace VelnoLin.Tools
{
    /// <summary>
    /// The sex of a patient. Several names share a value because different parts of the program
    /// use different names for the same entry.
    /// </summary>
    public enum Sex
    {
        Unknown = 0,

        /// <summary>Same value as <see cref="Unknown"/>.</summary>
        NotKnown = Unknown,

        Male = 1,

        Female = 2,

        /// <summary>Neither male nor female; written as 3 on the wire.</summary>
        Unisex = 3,

        /// <summary>Same value as <see cref="Unisex"/>.</summary>
        Diverse = Unisex,

        /// <summary>Same value as <see cref="Unisex"/>.</summary>
        Other = Unisex,

        /// <summary>Same value as <see cref="Unisex"/>; the patient writer sends it as 3, which the readers take as Other.</summary>
        Pre = Unisex,

        /// <summary>Given but not male or female (e.g. DICOM "O"); same value as <see cref="Unisex"/>.</summary>
        Undiscretionary = Unisex
    }
}
