namespace Evvovik.Api.Common.V2.Internal.RemoteControl
{
    using VelnoLin.Business.MediaManagement.Contracts.Filters;

    /// <summary>
    /// Handle for Filter Identification.
    /// </summary>
    internal class FilterHandle : IFilterHandle
    {
        /// <summary>Initializes a new instance of the <see cref="FilterHandle"/> class</summary>
        /// <param name="filterName">The filter name</param>
        public FilterHandle(string filterName)
        {
            this.Name = filterName;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; private set; }
    }
}
