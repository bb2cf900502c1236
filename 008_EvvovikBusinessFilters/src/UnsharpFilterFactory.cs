/*
 * Creates unsharp filters, but only for parameters that are UnsharpFilterParameters.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Container.Contracts;


namespace Evvovik.Business.Filters
{
    /// <summary>
    /// FilterFactory for <see cref="UnsharpFilter"/>
    /// </summary>
    /// <seealso cref="VelnoLin.Business.MediaManagement.Contracts.Filters.IOwsFilterFactory{VelnoLin.Business.MediaManagement.Contracts.Filters.IOwsViewFilter}" />
    public class UnsharpFilterFactory : IOwsFilterFactory<IOwsViewFilter>
    {
        /// <summary>
        /// The name is the text "UnsharpFilter", taken from the class name.
        /// </summary>
        public string Name => nameof(UnsharpFilter);

        /// <inheritdoc />
        public IOwsViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            // The type test is false for null too, so null or any other parameter type returns
            // null. Otherwise the parameters are cast and passed to the filter's constructor.
            return !(filterParameters is UnsharpFilterParameters) ? null : new UnsharpFilter((UnsharpFilterParameters) filterParameters);
        }
    }
}
