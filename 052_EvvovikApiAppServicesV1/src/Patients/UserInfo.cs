namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// The user info, used by the patient info
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Gets or sets the first name of the user.
        /// </summary>
        /// <value>
        /// The first name of the user.
        /// </value>
        public string FirstName { get; set; }
        /// <summary>
        /// Gets or sets the last name of the user.
        /// </summary>
        /// <value>
        /// The last name of the user.
        /// </value>
        public string LastName { get; set; }
    }
}
