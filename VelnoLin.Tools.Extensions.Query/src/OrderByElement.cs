namespace VelnoLin.Tools.Extensions.Query
{
    /// <summary>
    /// One sort key of a query: the property and its direction.
    /// </summary>
    public class OrderByElement
    {
        public OrderByElement()
        {
        }

        public OrderByElement(string propertyName, QueryOrderType orderDirection)
        {
            PropertyName = propertyName;
            OrderDirection = orderDirection;
        }

        public string PropertyName { get; set; }

        public QueryOrderType OrderDirection { get; set; }
    }
}
