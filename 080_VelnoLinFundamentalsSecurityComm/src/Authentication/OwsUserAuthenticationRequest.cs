/*
 * Holds the credentials for one user authentication: a user name and password, a client X.509
 * certificate, or any mix of these. Every setter returns early when the new value equals the
 * stored one.
 */
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Security.Common.Authentication
{
    public class OwsUserAuthenticationRequest
    {
        private string? user;
        private string? password;
        private X509Certificate2? clientCertificate;

        public string? User
        {
            get => user;
            set
            {
                // String equality compares contents, so assigning an equal string leaves the field
                // as it is.
                if (user == value)
                    return;

                user = value;

            }
        }

        public string? Password
        {
            get => password;
            set
            {
                if (password == value)
                    return;

                password = value;

            }
        }

        public X509Certificate2? ClientCertificate 
        {
            get => clientCertificate;
            set
            {
                if (clientCertificate == value)
                    return;

                clientCertificate = value;

            }
        }
    }
}
