/*
 * Stores a registration number as versionable configuration, identified by a fixed type
 * identifier.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.Sidexis3GApp.Contracts.License
{
    public class RegistrationInfo : IVersionableConfiguration
    {
        #region IConfiguration

        public string TypeIdentifier
        {
            get
            {
                // nameof yields the bare class name without namespace, so renaming the class
                // changes this identifier.
                return nameof(RegistrationInfo);
            }
        }

        #endregion

        public long RegistrationNumber { get; set; }
    }
}
