using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Query
{
    /// <summary>
    /// The ordering of a query's results, applied key by key in list order.
    /// </summary>
    public class OrderBy
    {
        public OrderBy()
        {
        }

        public OrderBy(IEnumerable<OrderByElement> orderByElements, bool isCoalesce)
        {
            OrderByElements = orderByElements != null ? new List<OrderByElement>(orderByElements) : new List<OrderByElement>();
            IsCoalesce = isCoalesce;
        }

        public List<OrderByElement> OrderByElements { get; set; } = new List<OrderByElement>();

        /// <summary>
        /// When set, the sort keys are merged into one value (the first non-null of them) instead of
        /// being applied one after the other.
        /// </summary>
        public bool IsCoalesce { get; set; }

        public OrderBy Add(string propertyName, QueryOrderType orderType)
        {
            OrderByElements.Add(new OrderByElement(propertyName, orderType));
            return this;
        }
    }
}
