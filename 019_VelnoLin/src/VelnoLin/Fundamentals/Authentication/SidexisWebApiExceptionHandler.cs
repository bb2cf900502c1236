/*
 * Handles Web API exceptions by returning an already completed task without setting
 * context.Result, so the exception context is left as it was.
 */
using System.Web.Http.ExceptionHandling;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Fundamentals.Authentication
{
    public class SidexisWebApiExceptionHandler : IExceptionHandler
    {
        public Task HandleAsync(ExceptionHandlerContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult<object>(null);
        }
    }
}
