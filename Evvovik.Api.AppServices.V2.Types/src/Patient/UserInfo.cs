namespace Evvovik.Api.AppServices.V2.Types.Patient
{
    /// <summary>
    /// A user named by a patient (the attending doctor).
    /// </summary>
    public class UserInfo
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
