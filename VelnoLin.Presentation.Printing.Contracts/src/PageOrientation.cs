namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>Orientation of printed pages.</summary>
    public enum PageOrientation
    {
        /// <summary>Chosen per page from its content.</summary>
        Auto,

        Portrait,

        Landscape,

        /// <summary>Set by the printer driver to something else.</summary>
        Custom,

        /// <summary>Pages of one job may differ.</summary>
        Variable,

        /// <summary>Chosen from the image that is printed.</summary>
        AutoImage
    }
}
