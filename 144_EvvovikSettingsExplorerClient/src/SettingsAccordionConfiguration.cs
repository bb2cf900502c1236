/*
 * Accordion configuration used by the settings explorer; it adds nothing beyond its base class.
 */
using Evvovik.Sidexis.Presentation.Common;

namespace Evvovik.SettingsExplorer.Client
{
    public class SettingsAccordionConfiguration: AccordionConfiguration
    {
        #region Construction

        public SettingsAccordionConfiguration()
        {
        }

        #endregion
    }
}
