/*
 * Read-only switches that state, for each patient detail, whether it may be displayed.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement
{
    public interface IHipaaConfiguration
    {
        bool ShowCardId { get;}
        bool ShowLastName { get;}
        bool ShowFirstName { get;}
        bool ShowBirthDate { get;}
        bool ShowPatientImage { get; }
    }
}
