/*
 * Converts every DateTime action argument to UTC before a Web API action runs. It logs the request
 * path, the current local and UTC clocks, and the matching arguments with their Kind before and
 * after the conversion. After the action it logs an object response's type and unrolled value. All
 * output goes to the console.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using VelnoLin.Fundamentals.NetworkTools.Helpers;

namespace VelnoLin.Fundamentals.NetworkTools.Filters
{
    public class UtcDatetimeFilterAttribute : ActionFilterAttribute
    {
        public UtcDatetimeFilterAttribute()
        {
        }

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            try
            {
                Console.WriteLine($"Checking for DateTime Input parameter for call: {actionContext?.Request?.RequestUri.AbsolutePath ?? "<unavailable>"}");
                Console.WriteLine($"Now {DateTime.Now} / UtcNow {DateTime.UtcNow}");
                // A DateTime? argument holding a value boxes to a plain DateTime and is included
                // here, while a null one is not.
                var dateTimeTypedParameters = actionContext.ActionArguments.Where(param => param.Value is DateTime).ToList();
                if (dateTimeTypedParameters.Any())
                {
                    PrintParameters(dateTimeTypedParameters);

                    // ToList made a snapshot, so ActionArguments can be written to while this loop
                    // walks the list.
                    for (int i = 0; i < dateTimeTypedParameters.Count; i++)
                    {
                        var item = dateTimeTypedParameters[i];

                        // Each date is converted to UTC; a Local or Unspecified date is taken as
                        // local time, a Utc date stays as it is.
                        actionContext.ActionArguments[item.Key] = ((DateTime)item.Value).ToUniversalTime();
                    }

                    // check a second time
                    dateTimeTypedParameters = actionContext.ActionArguments.Where(param => param.Value is DateTime).ToList();
                    // Read again from ActionArguments so this second print shows the converted
                    // values, now with Kind Utc.
                    PrintParameters(dateTimeTypedParameters);
                }
                else
                {
                    Console.WriteLine("No valid DateTime parameters");
                }
            }
            catch (Exception error)
            {
                // Errors are only logged. Arguments already converted before a failure stay converted.
                Console.WriteLine(error);
            }
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Response?.Content is ObjectContent response)
            {
                Type type = response.ObjectType;
                object value = response.Value;

                // A null response value prints as "<null>", because the extension method accepts a
                // null instance.
                Console.WriteLine($"{type} {value.UnrollObjectToString()}");
            }

            base.OnActionExecuted(actionExecutedContext);
        }

        private static void PrintParameters(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>> dateTimeTypedParameters)
        {
            // The cast to DateTime assumes callers pass only DateTime values, as the filtered list
            // does.
            var relevantDebugPrints = dateTimeTypedParameters.Select(param => $"Key: {param.Key.PadRight(40, ' ')} \tValue: {param.Value.UnrollObjectToString()} \tKind:{((DateTime)param.Value).Kind} ").ToList();
            // Each line gets a newline in front of it, so entries A and B give a newline, A, a
            // newline, then B.
            var builder = relevantDebugPrints.Aggregate(string.Empty, (current, next) => current + Environment.NewLine + next);
            if (relevantDebugPrints.Any())
            {
                Console.WriteLine(builder);
            }
        }
    }
}
