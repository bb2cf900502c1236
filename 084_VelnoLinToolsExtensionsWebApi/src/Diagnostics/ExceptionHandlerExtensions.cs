using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace VelnoLin.Tools.Extensions.WebApi.Diagnostics
{
    /// <summary>
    /// Extensions to register and use an error handler that serves more dependable responses than the default .NET API.
    /// </summary>
    public static class ExceptionHandlerExtensions
    {
        /// <summary>
        /// Registers the error controller that returns RFC7807 problem details for exceptions.
        /// </summary>
        /// <remarks>
        /// This must be used in conjunction with <see cref="UseExceptionHandlerWithProblemDetails"/> for the route handler to work properly.
        /// </remarks>
        /// <param name="builder">Mvc Builder object</param>
        /// <returns>The updated Mvc Builder object.</returns>
        public static IMvcBuilder AddExceptionHandlerWithProblemDetails(this IMvcBuilder builder)
        {
            // The controller registered here serves the "/error" route that the middleware
            // re-executes failed requests against. Without it, that re-executed request finds no
            // endpoint.
            return builder.AddControllers(new[] { typeof(ExceptionController) });
        }

        /// <summary>
        /// Adds a middleware error handler that routes exceptions to the RFC7807 error controller.
        /// </summary>
        /// <remarks>
        /// This must be used in conjunction with <see cref="AddExceptionHandlerWithProblemDetails"/> for the route handler to work properly.
        /// </remarks>
        /// <param name="app">Application Builder object</param>
        /// <returns>The updated ApplicationBuilder object.</returns>
        public static IApplicationBuilder UseExceptionHandlerWithProblemDetails(this IApplicationBuilder app)
        {
            if (app == null)
                throw new ArgumentNullException(nameof(app));

            // This path must equal the controller's [Route("/error")]; change both together. Only
            // exceptions from middleware added after this call are caught, so register it early.
            return app.UseExceptionHandler("/error");
        }
    }
}
