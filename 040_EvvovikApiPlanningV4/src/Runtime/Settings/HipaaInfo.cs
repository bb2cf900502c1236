/*
 * Decides which patient fields may be shown, using the HIPAA configuration read once at
 * construction. Instances compare as values over those five flags.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
    public sealed class HipaaInfo
    {
        internal HipaaInfo(IHipaaConfigurationGateway hipaaConfigurationGateway)
        {
            var hipaaConfiguration = hipaaConfigurationGateway.GetHipaaConfiguration();
            // When the configuration is not applied to patient display, its individual flags are
            // ignored and every field is shown.
            if (hipaaConfiguration.UseOnPatientDisplay)
            {
                ShowFirstName = hipaaConfiguration.ShowFirstName;
                ShowLastName = hipaaConfiguration.ShowLastName;
                ShowBirthDate = hipaaConfiguration.ShowBirthDate;
                ShowPatientImage = hipaaConfiguration.ShowPatientImage;
                ShowCardId = hipaaConfiguration.ShowCardId;
            }
            else
            {
                ShowFirstName = true;
                ShowLastName = true;
                ShowBirthDate = true;
                ShowPatientImage = true;
                ShowCardId = true;
            }
        }

        public bool ShowCardId { get; }
        public bool ShowLastName { get; }
        public bool ShowFirstName { get; }
        public bool ShowBirthDate { get; }
        public bool ShowPatientImage { get; }

        public override bool Equals(object obj)
        {
            // A null or other-typed argument yields false; the class is sealed, so as matches only
            // HipaaInfo itself.
            var otherHipaaModel = obj as HipaaInfo;
            if (otherHipaaModel == null)
                return false;
            return ShowCardId == otherHipaaModel.ShowCardId && ShowLastName == otherHipaaModel.ShowLastName &&
                   ShowFirstName == otherHipaaModel.ShowFirstName && ShowBirthDate == otherHipaaModel.ShowBirthDate &&
                   ShowPatientImage == otherHipaaModel.ShowPatientImage;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing in a checked
            // build.
            unchecked
            {
                // With true hashing to 1, all flags true give 1, then 1*397^1 = 396, then
                // 396*397^1 = 157213; the later steps wrap.
                var hashCode = ShowCardId.GetHashCode();
                hashCode = (hashCode*397) ^ ShowLastName.GetHashCode();
                hashCode = (hashCode*397) ^ ShowFirstName.GetHashCode();
                hashCode = (hashCode*397) ^ ShowBirthDate.GetHashCode();
                hashCode = (hashCode*397) ^ ShowPatientImage.GetHashCode();
                return hashCode;
            }
        }
    }
}
