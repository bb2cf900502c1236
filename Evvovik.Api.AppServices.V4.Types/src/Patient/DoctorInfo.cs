namespace Evvovik.Api.AppServices.V4.Types.Patient
{
    /// <summary>
    /// A patient's attending doctor.
    /// </summary>
    public class DoctorInfo
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
