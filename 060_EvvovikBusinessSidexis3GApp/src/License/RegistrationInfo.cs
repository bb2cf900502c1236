/*
 * Holds the stored registration number as a versionable configuration object, identified by a
 * fixed type name and excluded from notification.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.Sidexis3GApp.License
{
    public class RegistrationInfo : IVersionableSidexisConfiguration, IVersionableConfiguration
    {
        public long RegistrationNumber { get; set; }

        public string TypeIdentifier => "RegistrationInfo";

        public bool IsRelevantForNotification => false;
    }
}
