using System;
using System.Collections.Generic;
using VelnoLin.Tools.Query.Contracts;

namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
    /// A list of query criteria; the concrete list type decides whether its entries are combined
    /// with AND or with OR.
    /// </summary>
    public interface IQueryList
    {
        Guid Guid { get; }

        List<QueryElement> QueryElements { get; }

        IQueryList AddQueryEntry(string key, object value, QueryOperator queryOperator = QueryOperator.Equal);
    }
}
