namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    ///  Interceptor class to notify the basic workflow that it must be terminated
    /// </summary>
    public class ExaminationWorkflowStepTerminationInterruptor : WorkflowStepTerminationInterruptorBase<ExaminationWorkflowStep>
    {
    }
}
