/*
 * Holds an accordion's per-item settings as a mutable list that starts empty, and identifies
 * itself by its runtime type name.
 */
namespace Evvovik.Sidexis.Presentation.Common
{
    using System.Collections.Generic;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Fundamentals.UI.Controls;

    public partial class AccordionConfiguration : IVersionableConfiguration
    {
        private List<AccordionItemConfiguration> items;

        public AccordionConfiguration()
        {
            // Starting with an empty list lets callers add items without a null check, though the
            // setter accepts any value, including null.
            this.Configuration = new List<AccordionItemConfiguration>();
        }

        public List<AccordionItemConfiguration> Configuration
        {
            get
            {
                return this.items;
            }

            set
            {
                this.items = value;
            }
        }

        /// <summary>
        /// Uses the runtime type, so a subclass reports its own name rather than
        /// AccordionConfiguration.
        /// </summary>
        public virtual string TypeIdentifier => this.GetType().Name;
    }
}
