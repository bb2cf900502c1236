/*
 * Mutable event argument whose CanContinueInitialization flag starts as true; any holder can set
 * it to false.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    public class CoreModulesRegisteredEventArgs
    {
        public CoreModulesRegisteredEventArgs()
        {
            CanContinueInitialization = true;
        }

        public bool CanContinueInitialization { get; set; }
    }
}
