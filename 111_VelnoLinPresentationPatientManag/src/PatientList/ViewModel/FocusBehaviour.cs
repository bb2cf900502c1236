/*
 * Focus targets a navigation request can ask for; Remain, as the first member, is the value an
 * unset FocusBehaviour property holds.
 */
namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public enum FocusBehaviour
    {
        Remain,
        SearchField,
        ListView,
        Parent,
        Clear,
        GrabFocus,
        KeepCurrentFocus,
        NoFocusChange,
        None,
        SearchTextBox,
        TakeFocusIfPartOfLogicalFocusScopeAndHasVisibleMarking,
        TakeFocusOptional
    }
}
