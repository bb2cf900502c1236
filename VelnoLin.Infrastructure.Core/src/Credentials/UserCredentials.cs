namespace VelnoLin.Infrastructure.Core.Credentials
{
    /// <summary>
    /// A user name with its password and, for a domain account, its domain.
    /// </summary>
    public class UserCredentials
    {
        public UserCredentials(string userName, string password)
            : this(null, userName, password)
        {
        }

        public UserCredentials(string domain, string userName, string password)
        {
            Domain = string.IsNullOrWhiteSpace(domain) ? null : domain.Trim();
            UserName = userName;
            Password = password;
        }

        public string Domain { get; }

        public string UserName { get; }

        public string Password { get; }

        /// <summary>
        /// "DOMAIN\user", or the user name alone when there is no domain.
        /// </summary>
        public string QualifiedUserName => Domain == null ? UserName : Domain + "\\" + UserName;

        /// <summary>
        /// The user name without a password, for logs.
        /// </summary>
        public override string ToString()
        {
            return QualifiedUserName ?? string.Empty;
        }
    }
}
