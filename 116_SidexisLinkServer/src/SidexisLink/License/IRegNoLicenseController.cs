/*
 * Declares one parameterless check on a client key that returns a bool.
 */
namespace SidexisLink.License
{
    public interface IRegNoLicenseController
    {
        bool CheckClientKey();
    }
}
