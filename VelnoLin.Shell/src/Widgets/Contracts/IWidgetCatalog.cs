using System;
using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Lists the registered widgets for a context.
    /// </summary>
    public interface IWidgetCatalog
    {
        /// <summary>
        /// The widgets, set to the context, of the registrations that take the context type, are
        /// ready for the context and whose registration categories pass the filter.
        /// </summary>
        IEnumerable<IWidgetModel> Get<TContext>(TContext context, Func<IEnumerable<IRegistrationCategory>, bool> registrationCategoryFilter);
    }
}
