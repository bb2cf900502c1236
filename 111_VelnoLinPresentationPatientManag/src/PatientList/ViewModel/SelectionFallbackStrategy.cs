/*
 * Selection fallback choices; UseSelectionFallback, as the first member, is the default value.
 */
namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public enum SelectionFallbackStrategy
    {
        UseSelectionFallback,
        Remain,
        None,
        First
    }
}
