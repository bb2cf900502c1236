/*
 * Turns System.Printing media size names into fixed display strings through a static lookup table
 * filled once when the type is first used. GetDescription is the only way in; AvailablePrinters
 * calls it for each reported paper size when it builds that size's Descriptor, after turning a
 * missing name into an empty string itself.
 */
namespace SIDEXISNG
{
    using System.Collections.Generic;
    using System.Printing;

    /// <summary>
    /// Abstract with only static members, so it is never instantiated. The table is built by the
    /// type initializer through collection-initializer Add calls: a duplicate key would throw
    /// there, and the resulting TypeInitializationException would make this and every later use of
    /// the class fail, not just one lookup. Because the table is private, read-only and never
    /// modified after that, any number of threads can read it at once without locking.
    /// </summary>
    public abstract class PageMediaSizeNameDescriptions
    {
        #region Static Fields

        /// <summary>
        /// Display texts for paper sizes, keyed by the print system's media size name. Only the
        /// names listed here can be described. Any other name makes GetDescription throw
        /// KeyNotFoundException, which makes GetPrinterXML fall back to an empty PRINTERS document
        /// for the whole listing. Add an entry here for every media size a connected printer may
        /// report. The ISO A and B sizes and Letter and Legal carry their dimensions in millimetres
        /// inside the text (System.Printing has no ISO B5 sheet: its B5 envelope has the same size,
        /// and no ISO B6; the video printers' own media sizes have no name there). These
        /// strings appear unchanged as the Descriptor of each paper size in the produced XML, so a
        /// consumer matching on them depends on the exact spelling, including the prefix and the
        /// spacing around the "x".
        /// </summary>
        private static readonly Dictionary<PageMediaSizeName, string> Descriptions = new Dictionary<PageMediaSizeName, string>
                                                                                         {
                                                                                             { PageMediaSizeName.ISOA0, "Gr. A0 (841 x 1189 mm)" },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA1,
                                                                                                 "Gr. A1 (594 x 841 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA2,
                                                                                                 "Gr. A2 (420 x 594 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA3,
                                                                                                 "Gr. A3 (297 x 420 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA4,
                                                                                                 "Gr. A4 (210 x 297 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA5,
                                                                                                 "Gr. A5 (148 x 210 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA6,
                                                                                                 "Gr. A6 (105 x 148 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA7,
                                                                                                 "Gr. A7 (74 x 105 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA8,
                                                                                                 "Gr. A8 (52 x 74 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA9,
                                                                                                 "Gr. A9 (37 x 52 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOA10,
                                                                                                 "Gr. A10 (26 x 37 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB0,
                                                                                                 "Gr. B0 (1000 x 1414 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB1,
                                                                                                 "Gr. B1 (707 x 1000 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB2,
                                                                                                 "Gr. B2 (500 x 707 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB3,
                                                                                                 "Gr. B3 (353 x 500 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB4,
                                                                                                 "Gr. B4 (250 x 353 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB5Envelope,
                                                                                                 "Gr. B5 (176 x 250 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB7,
                                                                                                 "Gr. B7 (88 x 125 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB8,
                                                                                                 "Gr. B8 (62 x 88 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB9,
                                                                                                 "Gr. B9 (44 x 62 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.ISOB10,
                                                                                                 "Gr. B10 (31 x 44 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.
                                                                                                 NorthAmericaLetter,
                                                                                                 "Brief (215.9 x 279.4 mm)"
                                                                                             },
                                                                                             {
                                                                                                 PageMediaSizeName.
                                                                                                 NorthAmericaLegal,
                                                                                                 "Legal (215.9 x 355.6 mm)"
                                                                                             }
                                                                                         };

        #endregion Static Fields

        #region Public Methods and Operators

        /// <summary>
        /// Enum keys are compared by value, so the lookup depends only on the name passed in; for
        /// example, ISOA4 returns "Gr. A4 (210 x 297 mm)" and NorthAmericaLegal returns "Legal
        /// (215.9 x 355.6 mm)". The result is the stored instance itself, never a copy or a
        /// formatted string.
        /// </summary>
        public static string GetDescription(PageMediaSizeName pageMediaSizeName)
        {
            // The indexer is used rather than TryGetValue, so a missing key raises an exception
            // instead of returning null or an empty text; callers that need a fallback must catch
            // it or check the name first.
            return Descriptions[pageMediaSizeName];
        }

        #endregion
    }
}
