/*
 * Converts query lists to and from a protobuf-net surrogate so they can be serialized. The
 * outgoing operator copies elements, the ordering and the list type, and converts nested sub-lists
 * recursively. The incoming operator rebuilds the concrete list class from the stored type.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;
using ProtoBuf;

namespace VelnoLin.Data.Dto.Protobuf.Contracts;

/// <summary>
/// Deserialization runs no constructor, so list properties missing from the payload stay null.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public class QueryListSurrogate
{
    [ProtoMember(1)]
    public List<QueryElementSurrogate> QueryElements { get; set; }

    [ProtoMember(2)]
    public Guid Guid { get; set; }

    [ProtoMember(3)]
    public List<QueryListSurrogate> SubQueryLists { get; set; }

    [ProtoMember(4)]
    public QueryListType QueryListType { get; set; }

    [ProtoMember(5)] 
    public OrderBySurrogate QueryOrderBy { get; set; }

    public static implicit operator QueryListSurrogate(QueryList queryList)
    {
        if (queryList == null)
            return null;

        // Each element is cast to QueryElement, then converted to the surrogate type the list
        // expects.
        var queryElements = queryList.QueryElements.ConvertAll<QueryElementSurrogate>(qe =>
            (QueryElement)qe);

        // Sub-lists pass through this same operator, so nested trees of any depth convert.
        var subqueryLists = queryList.SubQueryLists.ConvertAll<QueryListSurrogate>(ql => (QueryList) ql);

        return new QueryListSurrogate
        {
            QueryElements = queryElements,
            Guid = queryList.Guid,
            SubQueryLists = subqueryLists,
            QueryListType = queryList.QueryType,
            QueryOrderBy = queryList.QueryOrderDirection
        };
    }

    public static implicit operator QueryList(QueryListSurrogate queryListSurrogate)
    {
        if (queryListSurrogate == null)
            return null;

        // protobuf-net writes nothing for an empty list, so it may come back null; the fallback
        // restores an empty list.
        var queryElements = queryListSurrogate.QueryElements?.ConvertAll<QueryElement>(iQueryElement =>
            (QueryElement)iQueryElement) ?? new ();

        var subqueryLists =
            queryListSurrogate.SubQueryLists?.ConvertAll<QueryList>(iQueryList => (QueryList)iQueryList) ?? new ();

        // AndList and OrList map to their subclasses; only TopLayer builds a plain QueryList and
        // passes the type explicitly.
        switch (queryListSurrogate.QueryListType)
        {
            case QueryListType.AndList:
                return new AndQueryList(queryElements, queryListSurrogate.Guid, subqueryLists, queryListSurrogate.QueryOrderBy);
            case QueryListType.OrList:
                return new OrQueryList(queryElements, queryListSurrogate.Guid, subqueryLists, queryListSurrogate.QueryOrderBy);
            case QueryListType.TopLayer:
                return new QueryList(queryElements, queryListSurrogate.Guid, subqueryLists, queryListSurrogate.QueryListType, queryListSurrogate.QueryOrderBy);
        }
        
        // Any enum value other than these three, including an unnamed number read from the wire,
        // is rejected.
        throw new ArgumentOutOfRangeException();
    }
}
