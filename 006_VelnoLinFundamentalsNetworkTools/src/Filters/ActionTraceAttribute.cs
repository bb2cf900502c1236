/*
 * Hooks into Web API action execution: before an action it formats each bound argument as a padded
 * key and unrolled value, and after it, for an ObjectContent response, reads the declared type and
 * value. Only an exception thrown while formatting reaches the console.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using VelnoLin.Fundamentals.NetworkTools.Helpers;

namespace VelnoLin.Fundamentals.NetworkTools.Filters
{
    public class ActionTraceAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            try
            {
                // ToList runs the formatting here inside the try, and keys are padded to 40
                // characters, so key "id" gets 38 trailing spaces.
                var posts = actionContext.ActionArguments
                    .Select(param =>
                        $"Key: {param.Key.PadRight(40, ' ')} \tValue: {param.Value.UnrollObjectToString()}").ToList();
            }
            catch (Exception error)
            {
                Console.WriteLine(error);
            }
        }

        public override Task OnActionExecutedAsync(HttpActionExecutedContext actionExecutedContext,
            CancellationToken cancellationToken)
        {
            this.OnActionExecuted(actionExecutedContext);
            return base.OnActionExecutedAsync(actionExecutedContext, cancellationToken);
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Response?.Content is ObjectContent response)
            {
                Type type = response.ObjectType;
                object value = response.Value;
            }
        }
    }
}
