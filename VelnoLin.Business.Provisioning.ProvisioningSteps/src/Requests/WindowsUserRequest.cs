namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// The local Windows user the program's service runs as.
    /// </summary>
    public class WindowsUserRequest
    {
        public WindowsUserRequest(string userName, string password, bool passwordNeverExpires)
        {
            UserName = userName;
            Password = password;
            PasswordNeverExpires = passwordNeverExpires;
        }

        public string UserName { get; }

        public string Password { get; }

        public bool PasswordNeverExpires { get; }
    }
}
