using System;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core;

namespace Evvovik.Api.Planning.V5.Runtime.Settings
{
    /// <summary>
    /// POCO class to hold HIPAA configuration information relevant for the Planning 5.
    /// </summary>
    public sealed class HipaaInfo
    {
        /// <summary>
        /// All five flags are readonly, so every instance keeps the values it was created with; this is what lets
        /// Equals and GetHashCode depend on them.
        /// </summary>
        private readonly bool _showCardId;
        private readonly bool _showLastName;
        private readonly bool _showFirstName;
        private readonly bool _showBirthDate;
        private readonly bool _showPatientImage;

        /// <summary>
        /// Without HIPAA on the patient display every field is shown.
        /// </summary>
        internal HipaaInfo(IHipaaConfigurationGateway hipaaConfigurationGateway)
        {
            var hipaaConfiguration = hipaaConfigurationGateway.GetHipaaConfiguration();
            var useHipaa = hipaaConfiguration.UseOnPatientDisplay;
            _showFirstName = !useHipaa || hipaaConfiguration.ShowFirstName;
            _showLastName = !useHipaa || hipaaConfiguration.ShowLastName;
            _showBirthDate = !useHipaa || hipaaConfiguration.ShowBirthDate;
            _showPatientImage = !useHipaa || hipaaConfiguration.ShowPatientImage;
            _showCardId = !useHipaa || hipaaConfiguration.ShowCardId;
        }

        /// <summary>
        /// Flag to show the patient's card ID, otherwise <c>false</c>.
        /// </summary>
        public bool ShowCardId
        {
            get
            {
                return _showCardId;
            }
        }

        /// <summary>
        /// Flag to show the patient's last name, otherwise <c>false</c>.
        /// </summary>
        public bool ShowLastName
        {
            get
            {
                return _showLastName;
            }
        }

        /// <summary>
        /// Flag to show the patient's first name, otherwise <c>false</c>.
        /// </summary>
        public bool ShowFirstName
        {
            get
            {
                return _showFirstName;
            }
        }

        /// <summary>
        /// Flag to show the patient's birth date, otherwise <c>false</c>.
        /// </summary>
        public bool ShowBirthDate
        {
            get
            {
                return _showBirthDate;
            }
        }

        /// <summary>
        /// Flag to show the patient's image, otherwise <c>false</c>.
        /// </summary>
        public bool ShowPatientImage
        {
            get
            {
                return _showPatientImage;
            }
        }

        /// <summary>
        /// Equality is by value over the five flags, and only an instance of exactly this type can
        /// be equal, so a null or another type returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            HipaaInfo hipaaInfo;
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            hipaaInfo = obj as HipaaInfo;
            // Reaching this line means obj is a non-null HipaaInfo, so the private overload is
            // never called with null.
            return this.Equals(hipaaInfo);
        }

        public override int GetHashCode()
        {
            bool showCardId = this.ShowCardId;
            bool showLastName = this.ShowLastName;
            bool showFirstName = this.ShowFirstName;
            bool showBirthDate = this.ShowBirthDate;
            bool showPatientImage = this.ShowPatientImage;
            // This follows the multiply-by-397-and-xor pattern over the flags in declaration
            // order, so two instances with equal flags always hash alike. If a flag is added here,
            // it must also be added to the private Equals.
            return ((((showCardId.GetHashCode() * 397) ^ showLastName.GetHashCode()) * 397 ^ showFirstName.GetHashCode()) * 397 ^ showBirthDate.GetHashCode()) * 397 ^ showPatientImage.GetHashCode();
        }

        private bool Equals(HipaaInfo other)
        {
            // This must compare the same five flags that GetHashCode combines.
            if (this.ShowCardId == other.ShowCardId && this.ShowLastName == other.ShowLastName && this.ShowFirstName == other.ShowFirstName && this.ShowBirthDate == other.ShowBirthDate)
            {
                return this.ShowPatientImage == other.ShowPatientImage;
            }
            return false;
        }
    }
}
