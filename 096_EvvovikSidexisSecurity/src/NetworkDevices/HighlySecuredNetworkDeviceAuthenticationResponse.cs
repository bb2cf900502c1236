namespace Evvovik.Sidexis.Security.NetworkDevices
{
    /// <summary>
    /// Defines an authentication response.
    /// </summary>
    public class HighlySecuredNetworkDeviceAuthenticationResponse
    {
        /// <summary>
        /// Null until assigned, and the setter does not parse or check the token.
        /// </summary>
        private string _accessToken;

        /// <summary>
        /// Gets or sets a Json Web Token.
        /// </summary>
        public string AccessToken
        {
            get => _accessToken;
            set => _accessToken = value;
        }

        /// <summary>
        /// This is a count of minutes, not a point in time. It stays zero until set.
        /// </summary>
        private int _expires;

        /// <summary>
        /// Gets or Sets the time an Access Token Expires, in Minutes.
        /// </summary>
        public int Expires
        {
            get => _expires;
            set => _expires = value;
        }
    }
}
