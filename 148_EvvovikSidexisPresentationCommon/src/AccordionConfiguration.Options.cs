namespace Evvovik.Sidexis.Presentation.Common
{
    public partial class AccordionConfiguration
    {
        /// <summary>
        /// Whether the accordion virtualizes its items; on unless a configuration turns it off.
        /// </summary>
        public bool EnableVirtualization { get; set; } = true;

        /// <summary>
        /// Whether the accordion shows its search box; on unless a configuration turns it off.
        /// </summary>
        public bool EnableAccordionSearchBox { get; set; } = true;
    }
}
