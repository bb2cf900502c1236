// Stands in for ASP.NET API Versioning's ApiVersionAttribute (package Microsoft.AspNetCore.Mvc.Versioning, whose
// served versions do not run on .NET Framework): the API versions a controller serves. Its actions are selected only
// for a request whose "version" route value (the {version:apiVersion} segment) is one of them.
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc.ActionConstraints;

namespace Microsoft.AspNetCore.Mvc
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ApiVersionAttribute : Attribute, IActionConstraint
    {
        public ApiVersionAttribute(string version)
        {
            Versions = new[] { ApiVersionRouteConstraint.Parse(version) ?? throw new FormatException($"'{version}' is no API version.") };
        }

        public Version[] Versions { get; }

        public int Order => 0;

        public bool Accept(ActionConstraintContext context)
        {
            if (!context.RouteContext.RouteData.Values.TryGetValue("version", out var value))
            {
                return true;
            }

            var requested = ApiVersionRouteConstraint.Parse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            return requested != null && Versions.Contains(requested);
        }
    }
}
