namespace Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser
{
    /// <summary>
    /// Jobs run on a parallel thread; call TriggerShutdown and then WaitForShutdownCompletion on
    /// exit.
    /// </summary>
    public interface IRawDataEraserScheduler
    {
        void RegisterJobFactory(IEraserSchedulerJobFactory factory);

        /// <summary>
        /// Executes the job in the parallel thread.
        /// </summary>
        /// <param name="job">Job.</param>
        void ExecuteJob(IEraserJob job);

        void TriggerShutdown();

        /// <summary>
        /// Blocks until running jobs finish after shutdown has been triggered.
        /// </summary>
        void WaitForShutdownCompletion();
    }
}
