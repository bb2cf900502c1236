namespace Evvovik.Api.AppServices.V4.Types.Patient
{
    /// <summary>
    /// One page of the patient list: the patients of the page and the number of all matches.
    /// </summary>
    public class PatientList
    {
        public int OverallCount { get; set; }

        public PatientInfo[] Patients { get; set; } = new PatientInfo[0];
    }
}
