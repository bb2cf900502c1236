/*
 * Flag set choosing which patient fields are shown (card ID, names, birthdate, image) and on which
 * patient views that choice applies; IHipaaConfigurationWriter saves it.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement
{
    public class HipaaConfigData
    {
        public bool ShowCardId { get; set; }

        public bool ShowLastName { get; set; }

        public bool ShowFirstName { get; set; }

        public bool ShowBirthdate { get; set; }

        public bool ShowPatientImage { get; set; }

        public bool UseOnPatientDetails { get; set; }

        public bool UseOnPatientTables { get; set; }

        public bool UseOnPatientDisplay { get; set; }
    }
}
