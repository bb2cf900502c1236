/*
 * Configuration entry holding the registration number, which RegNoLicenseModel loads and stores
 * globally under a fixed type identifier.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.Sidexis3GApp.License
{
    public class RegistrationInfo : IVersionableConfiguration
    {
        public long RegistrationNumber
        {get => _registrationNumber; set { _registrationNumber = value; } }
        
        public string TypeIdentifier => "RegistrationInfo";
        private long _registrationNumber;
    }
}
