/*
 * Result of an environment check: a continue flag plus display and termination operations.
 */
namespace Sidexis3G.Maintenance.CheckEnvironment
{
    public interface ICheckEnvironmentResult
    {
        bool CanContinueInitialization { get; }
        void Display();
        void TerminateSidexis();
    }
}
