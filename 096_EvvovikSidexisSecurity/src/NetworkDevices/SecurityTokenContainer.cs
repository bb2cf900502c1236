/*
 * Pairs an access token with its validity span and a stopwatch timing its age, so callers can
 * check whether it still has usable lifetime.
 */
using System.Diagnostics;

namespace Evvovik.Sidexis.Security.NetworkDevices
{
    public class SecurityTokenContainer
    {
        private int _accessTokenValidity;
        private Stopwatch _accessTokenAgeWatch;

        public string AccessToken { get; }

        /// <summary>
        /// Validity is compared against milliseconds with a 30000 ms margin: for 60000, the token
        /// stops counting as valid once 30000 ms have elapsed.
        /// </summary>
        public bool IsAccessTokenValid => _accessTokenValidity >
                                          _accessTokenAgeWatch.ElapsedMilliseconds + 30000;

        internal SecurityTokenContainer(string accessToken, int accessTokenValidity, Stopwatch accessTokenAgeWatch)
        {
            this.AccessToken = accessToken;
            _accessTokenValidity = accessTokenValidity;
            _accessTokenAgeWatch = accessTokenAgeWatch;
        }
    }
}
