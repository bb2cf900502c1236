/*
 * Why a navigation behaviour request was made; NavigationBehaviourDescription takes one in its
 * constructor and keeps it read-only, so every description carries an explicit reason.
 */
namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public enum NavigationBehaviourRequestReason
    {
        Refresh,
        Show,
        FilterChanged,
        SortChanged,
        SortColumnChanged,
        SortDirectionChanged,
        DataChanged,
        Automatic,
        Backward,
        DataReloadCompleted,
        Forward,
        Full,
        NavigationToViewCompleted,
        PatientConfirmed,
        PatientCreated,
        PatientUpdated,
        SearchCompleted,
        SelectedItemChanged
    }
}
