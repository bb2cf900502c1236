namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    /// <summary>
    /// Shared by the test screens of the system health window: at most one test runs at a time.
    /// </summary>
    public interface ITestCoordinator
    {
        /// <summary>
        /// The test that runs now; null while none runs. Setting it tells every test to re-evaluate
        /// whether it may start.
        /// </summary>
        TestViewModelBase RunningTestInstance { get; set; }
    }
}
