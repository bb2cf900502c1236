namespace Evvovik.Presentation.Diagnosis.Contracts
{
    /// <summary>
    /// The diagnosis panel: the findings of the current media root.
    /// </summary>
    public interface IDiagnosisView
    {
        /// <summary>
        /// The view model shown; null while the view shows none.
        /// </summary>
        IDiagnosisViewModel ViewModel { get; set; }
    }
}
