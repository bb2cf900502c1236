/*
 * Holds an authentication outcome: an access token, a refresh token and an integer expiry.
 */
namespace VelnoLin.Fundamentals.Security.Common.Authentication
{
    public class OwsAuthenticationResult
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public int Expires { get; set; }
    }
}
