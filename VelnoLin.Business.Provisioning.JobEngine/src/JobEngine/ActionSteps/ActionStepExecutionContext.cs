using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// What the action steps of a job see: the logger and the state data (the wizard's model)
    /// their requests are built from.
    /// </summary>
    public class ActionStepExecutionContext<TActionStepStateData>
    {
        public ActionStepExecutionContext(ILogger logger, TActionStepStateData actionStepStateData)
        {
            Logger = logger;
            ActionStepStateData = actionStepStateData;
        }

        public ILogger Logger { get; }

        public TActionStepStateData ActionStepStateData { get; }
    }
}
