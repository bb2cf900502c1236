using Microsoft.AspNetCore.Builder;
using VelnoLin.Fundamentals.Security.Common;

namespace VelnoLin.Fundamentals.Security.AspNetCore
{
    /// <summary>
    /// Part of the application builder extensions for establishing a security context for authenticated requests.
    /// </summary>
    public static class ApplicationBuilderExtensions
    {
        /// <summary>
        /// Adds a middleware to the request pipeline that establishes the security context.
        /// The middleware takes the principal stored in the HttpContext.User and assigns it locally to the OwsSecurityContext for the rest of the request.
        /// </summary>
        /// <param name="app">Application builder to add the middleware to.</param>
        /// <returns>The application builder.</returns>
        public static IApplicationBuilder UseOwsSecurityContext(this IApplicationBuilder app)
           => app.Use(async (context, next) =>
           {
               // Requests whose user is not an IOwsPrincipal, including anonymous ones, continue
               // without a security context assigned.
               if (context.User is IOwsPrincipal principal)
               {
                   // The using scope wraps the rest of the pipeline, so the assignment lasts until
                   // every later middleware has finished.
                   var previousPrincipal = OwsSecurityContext.AssignLocal(principal);
                   try
                   {
                       await next().ConfigureAwait(false);
                   }
                   finally
                   {
                       OwsSecurityContext.AssignLocal(previousPrincipal);
                   }
               }
               else
               {
                   await next().ConfigureAwait(false);
               }
           });
    }
}
