/*
 * Offers OK and cancel-and-close commands plus a string registration number, which
 * IRegNoLicenseModel handles as a long.
 */
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.License
{
    public interface IRegNoLicenseViewModel
    {
        IOwsUICommand OkCommand { get; }
        IOwsUICommand CancelAndCloseCommand { get; }
        string RegistrationNumber { get; set; }
    }
}
