/*
 * Controller contract that exposes only a Show operation for registration.
 */
namespace Evvovik.Presentation.Sidexis3GApp.Contracts.Registration
{
    public interface IRegistrationController
    {
        void Show();
    }
}
