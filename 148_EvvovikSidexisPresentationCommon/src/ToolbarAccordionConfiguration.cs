
/*
 * Turns off virtualization and the accordion search box for toolbar accordions.
 */
namespace Evvovik.Sidexis.Presentation.Common
{
    public class ToolbarAccordionConfiguration : AccordionConfiguration
    {
        public ToolbarAccordionConfiguration()
        {
            EnableVirtualization = false;
            EnableAccordionSearchBox = false;
        }
    }
}
