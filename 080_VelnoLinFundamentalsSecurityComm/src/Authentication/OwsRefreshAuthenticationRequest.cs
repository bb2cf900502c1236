/*
 * Groups an access token and a refresh token with an X.509 client certificate to make a refresh
 * request.
 */
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Security.Common.Authentication
{
    public class OwsRefreshAuthenticationRequest
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public X509Certificate2 ClientCertificate { get; set; }
    }
}
