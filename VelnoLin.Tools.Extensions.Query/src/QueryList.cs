using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;

namespace VelnoLin.Tools.Extensions.Query
{
    /// <summary>
    /// A tree of query criteria: elements and sub-lists, combined as QueryType says, with an
    /// optional ordering.
    /// </summary>
    public class QueryList : IQueryList
    {
        /// <summary>
        /// A list made this way is a top layer list with a new Guid, no entries and no ordering.
        /// </summary>
        public QueryList()
            : this(QueryListType.TopLayer)
        {
        }

        protected QueryList(QueryListType queryListType)
            : this(new List<QueryElement>(), Guid.NewGuid(), new List<QueryList>(), queryListType, null)
        {
        }

        public QueryList(List<QueryElement> queryElements, Guid guid, List<QueryList> subQueryLists, QueryListType queryListType, OrderBy orderBy)
        {
            // Null lists are replaced by empty ones, so the Add methods can always append.
            QueryElements = queryElements ?? new List<QueryElement>();
            Guid = guid;
            SubQueryLists = subQueryLists ?? new List<QueryList>();
            QueryType = queryListType;
            QueryOrderDirection = orderBy;
        }

        public Guid Guid { get; set; }

        public List<QueryElement> QueryElements { get; set; }

        public List<QueryList> SubQueryLists { get; set; }

        public QueryListType QueryType { get; set; }

        /// <summary>
        /// The ordering of the results; null when none was asked for.
        /// </summary>
        public OrderBy QueryOrderDirection { get; set; }

        public QueryList AddQueryEntry(string key, object value, QueryOperator queryOperator = QueryOperator.Equal)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Value cannot be null or empty.", nameof(key));

            QueryElements.Add(new QueryElement(key, value, queryOperator));
            // Returns this list so that calls can be chained.
            return this;
        }

        /// <summary>
        /// The interface call adds to this same list and returns it.
        /// </summary>
        IQueryList IQueryList.AddQueryEntry(string key, object value, QueryOperator queryOperator) => AddQueryEntry(key, value, queryOperator);

        /// <summary>
        /// Same as AddQueryEntry.
        /// </summary>
        public QueryList AddAndQueryEntry(string key, object value, QueryOperator queryOperator = QueryOperator.Equal) => AddQueryEntry(key, value, queryOperator);

        /// <summary>
        /// Adds a sort key; keys are applied in the order they were added.
        /// </summary>
        public QueryList AddAndQueryEntry(string propertyName, QueryOrderType orderType) => AddOrderByEntry(propertyName, orderType);

        public QueryList AddOrderByEntry(string propertyName, QueryOrderType orderType)
        {
            // An empty property name throws before any ordering is created.
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("Value cannot be null or empty.", nameof(propertyName));

            // The ordering is created with the first sort key, so QueryOrderDirection stays null
            // until one is added.
            if (QueryOrderDirection == null)
                QueryOrderDirection = new OrderBy();

            QueryOrderDirection.Add(propertyName, orderType);
            return this;
        }

        public QueryList AddSubQueryList(QueryList subQueryList)
        {
            // A null sub-list is rejected, so the tree never holds a null node.
            if (subQueryList == null)
                throw new ArgumentNullException(nameof(subQueryList));

            // The sub-list is added as given, so later changes to it show in this tree.
            SubQueryLists.Add(subQueryList);
            return this;
        }
    }

    /// <summary>
    /// A query list whose entries must all match.
    /// </summary>
    public class AndQueryList : QueryList
    {
        public AndQueryList()
            : base(QueryListType.AndList)
        {
        }

        public AndQueryList(List<QueryElement> queryElements, Guid guid, List<QueryList> subQueryLists, OrderBy orderBy)
            : base(queryElements, guid, subQueryLists, QueryListType.AndList, orderBy)
        {
        }
    }

    /// <summary>
    /// A query list of which any one entry must match.
    /// </summary>
    public class OrQueryList : QueryList
    {
        public OrQueryList()
            : base(QueryListType.OrList)
        {
        }

        public OrQueryList(List<QueryElement> queryElements, Guid guid, List<QueryList> subQueryLists, OrderBy orderBy)
            : base(queryElements, guid, subQueryLists, QueryListType.OrList, orderBy)
        {
        }
    }
}
