/*
 * Holds one item's ID and selection state, as returned by Accordion.UpdateSelectedVisualStates.
 */
namespace Evvovik.Galdedor.UIControls
{
    public class AccordionItemConfiguration
    {
        public AccordionItemConfiguration()
        {
        }

        public AccordionItemConfiguration(string id, bool state)
        {
            Id = id;
            State = state;
        }

        public string Id { get; set; }

        public bool State { get; set; }
    }
}
