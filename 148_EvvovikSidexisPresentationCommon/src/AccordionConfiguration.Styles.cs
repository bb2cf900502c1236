namespace Evvovik.Sidexis.Presentation.Common
{
    using System.Collections.Generic;
    using System.Windows;

    public partial class AccordionConfiguration
    {
        /// <summary>
        /// Resources (the styles of the expander states) the accordion takes over in place of its
        /// own; null keeps the accordion's defaults.
        /// </summary>
        public ResourceDictionary DefaultStyleOverride { get; set; }

        /// <summary>
        /// The style an accordion item takes in each expander state; a state without an entry keeps
        /// the default style.
        /// </summary>
        public Dictionary<ExpanderState, Style> StateStyleOverrides { get; } = new Dictionary<ExpanderState, Style>();
    }
}
