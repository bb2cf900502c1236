using System;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// Defines an attribute for disabling model binding functionality of the <see cref="FormValueProviderFactory"/> in controllers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class DisableFormValueModelBindingAttribute : Attribute, IResourceFilter
    {
        /// <summary>
        /// Called after the action and its result have been executed.
        /// </summary>
        /// <param name="context">The <see cref="ResourceExecutedContext"/>.</param>
        public void OnResourceExecuted(ResourceExecutedContext context)
        {
        }

        /// <summary>
        /// Called before the remainder of the pipeline, and the action and its result, are executed.
        /// </summary>
        /// <param name="context">The <see cref="ResourceExecutingContext"/>.</param>
        public void OnResourceExecuting(ResourceExecutingContext context)
        {
            // Removing the form factories before model binding runs keeps the request body unread,
            // so an action can stream it itself.
            IList<IValueProviderFactory> factories = context.ValueProviderFactories;
            factories.RemoveType<FormValueProviderFactory>();
            // The jQuery factory also reads form data and has to be removed together with the
            // plain form factory.
            factories.RemoveType<JQueryFormValueProviderFactory>();
        }
    }
}
