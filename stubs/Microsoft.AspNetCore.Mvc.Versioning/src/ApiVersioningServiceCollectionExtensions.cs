// Stands in for ASP.NET API Versioning's AddApiVersioning (package Microsoft.AspNetCore.Mvc.Versioning): makes the
// "apiVersion" route constraint known to routing.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ApiVersioningServiceCollectionExtensions
    {
        public static IServiceCollection AddApiVersioning(this IServiceCollection services)
        {
            services.Configure<RouteOptions>(options => options.ConstraintMap["apiVersion"] = typeof(ApiVersionRouteConstraint));
            return services;
        }
    }
}
