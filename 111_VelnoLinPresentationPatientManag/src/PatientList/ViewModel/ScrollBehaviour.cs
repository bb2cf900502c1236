/*
 * Scroll handling a navigation request can ask for; Remain is the default value.
 */
namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public enum ScrollBehaviour
    {
        Remain,
        ScrollToSelection,
        ScrollToTop,
        Mirror,
        DeselectSelected,
        Item,
        ScrollIntoView
    }
}
