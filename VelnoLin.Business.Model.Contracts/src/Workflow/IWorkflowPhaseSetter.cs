namespace VelnoLin.Business.Model.Contracts.Workflow
{
    /// <summary>
    /// Marks the one object that may set the active workflow phase; it registers itself with the
    /// workflow phase indicator.
    /// </summary>
    public interface IWorkflowPhaseSetter
    {
    }
}
