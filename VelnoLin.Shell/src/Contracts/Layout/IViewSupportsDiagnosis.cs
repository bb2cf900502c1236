namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Marks a workspace view next to which the diagnosis panel may be shown.
    /// </summary>
    public interface IViewSupportsDiagnosis
    {
    }
}
