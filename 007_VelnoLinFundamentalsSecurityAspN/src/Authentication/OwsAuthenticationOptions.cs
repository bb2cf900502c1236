using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using VelnoLin.Fundamentals.Security.Common;

namespace VelnoLin.Fundamentals.Security.AspNetCore.Authentication
{
    /// <summary>
    /// OwsAuthenticationOptions
    /// </summary>
    public class OwsAuthenticationOptions : AuthenticationSchemeOptions
    {
        /// <summary>
        /// constructor
        /// </summary>
        public OwsAuthenticationOptions()
        {
        }

    }
}
