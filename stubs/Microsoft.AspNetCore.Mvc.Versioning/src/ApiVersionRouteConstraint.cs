// Stands in for ASP.NET API Versioning's "apiVersion" route constraint (package Microsoft.AspNetCore.Mvc.Versioning):
// a route segment that is an API version ("3", "3.0").
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Microsoft.AspNetCore.Mvc
{
    public sealed class ApiVersionRouteConstraint : IRouteConstraint
    {
        public bool Match(HttpContext httpContext, IRouter route, string routeKey, RouteValueDictionary values, RouteDirection routeDirection)
        {
            return values.TryGetValue(routeKey, out var value)
                   && Parse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)) != null;
        }

        /// <summary>
        /// "3" and "3.0" are the same version; null for a value that is no version.
        /// </summary>
        internal static Version Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            if (int.TryParse(text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var major))
            {
                return new Version(major, 0);
            }

            return Version.TryParse(text, out var version) && version.Build < 0 ? version : null;
        }
    }
}
