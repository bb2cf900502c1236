/*
 * Controller contract with Show and Confirm operations for registration-number licensing.
 */
namespace Evvovik.Presentation.Sidexis3GApp.Contracts.License
{
    public interface IRegNoLicenseController
    {
        void Show();
        void Confirm();
    }
}
