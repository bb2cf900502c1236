using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// Translates the query elements of part 107 (a QueryList with its sub-lists and order) into NHibernate criteria.
    /// The elements of a list and its sub-lists are joined by "and" (an OrList by "or"; a Not list is negated); a key
    /// "A.B" filters on property B of the referenced record A; "Is" with a list of values matches any of them. The
    /// values go to the database as parameters.
    /// </summary>
    public static class QueryListCriteria
    {
        public static ICriteria ApplyQueryList(this ICriteria criteria, IQueryList queryList)
        {
            if (queryList == null)
                return criteria;

            // One alias set per query, so a path used by several elements and by the order is
            // joined once. NHibernate rejects a second CreateAlias with the same alias.
            var aliases = new HashSet<string>();
            criteria.Add(ToCriterion(criteria, queryList, aliases));

            if (queryList is QueryList list && list.QueryOrderDirection != null)
            {
                foreach (var element in list.QueryOrderDirection.OrderByElements)
                {
                    // The association is joined even when the element has neither direction and is
                    // skipped.
                    var property = PropertyPath(criteria, element.PropertyName, aliases);
                    if (element.OrderDirection == QueryOrderType.Descending)
                        criteria.AddOrder(Order.Desc(property));
                    else if (element.OrderDirection == QueryOrderType.Ascending)
                        criteria.AddOrder(Order.Asc(property));
                }
            }

            return criteria;
        }

        private static ICriterion ToCriterion(ICriteria criteria, IQueryList queryList, HashSet<string> aliases)
        {
            var list = queryList as QueryList;
            // A plain IQueryList without the QueryList fields counts as top layer, with its
            // elements joined by "and".
            var type = list?.QueryType ?? QueryListType.TopLayer;
            Junction junction = type == QueryListType.OrList ? (Junction)Restrictions.Disjunction() : Restrictions.Conjunction();

            foreach (var element in queryList.QueryElements ?? new List<QueryElement>())
                junction.Add(ToCriterion(criteria, element, aliases));

            if (list?.SubQueryLists != null)
            {
                foreach (var subList in list.SubQueryLists)
                    junction.Add(ToCriterion(criteria, subList, aliases));
            }

            // Not negates the whole "and": Not(a, b) means not (a and b).
            return type == QueryListType.Not ? Restrictions.Not(junction) : (ICriterion)junction;
        }

        private static ICriterion ToCriterion(ICriteria criteria, QueryElement element, HashSet<string> aliases)
        {
            var property = PropertyPath(criteria, element.Key, aliases);
            var value = ToPropertyType(criteria, element.Key, element.Value);

            switch (element.Operator)
            {
                // Is with a list becomes IN. This case must stay before the plain Is case below.
                case QueryOperator.Is when value is object[] values:
                    return Restrictions.In(property, values);
                case QueryOperator.Equal:
                case QueryOperator.Is:
                case QueryOperator.StringEquals:
                    // A null value tests IS NULL, because = NULL matches no row in SQL.
                    return value == null ? Restrictions.IsNull(property) : Restrictions.Eq(property, value);
                case QueryOperator.Unequal:
                    // SQL's NOT (x = v) never matches a NULL column, so rows with a null column
                    // are not returned as unequal.
                    return value == null ? Restrictions.IsNotNull(property) : Restrictions.Not(Restrictions.Eq(property, value));
                case QueryOperator.EqualCI:
                    return Restrictions.Eq(property, value).IgnoreCase();
                case QueryOperator.NotEqualCI:
                    return Restrictions.Not(Restrictions.Eq(property, value).IgnoreCase());
                case QueryOperator.LowerThan:
                    return Restrictions.Lt(property, value);
                case QueryOperator.GreaterThan:
                    return Restrictions.Gt(property, value);
                case QueryOperator.LessOrEqual:
                    return Restrictions.Le(property, value);
                case QueryOperator.GreaterOrEqualThan:
                    return Restrictions.Ge(property, value);
                case QueryOperator.Like:
                    // The value is passed as given, so the caller writes the wildcards.
                    return Restrictions.Like(property, value);
                case QueryOperator.NotLike:
                    return Restrictions.Not(Restrictions.Like(property, value));
                case QueryOperator.Contains:
                    // The value is taken as text and the wildcards are added around it. A % or _
                    // inside the value still acts as a wildcard. A null value becomes "" and
                    // matches every non-null text.
                    return Restrictions.Like(property, Convert.ToString(value), MatchMode.Anywhere);
                case QueryOperator.NotContains:
                    return Restrictions.Not(Restrictions.Like(property, Convert.ToString(value), MatchMode.Anywhere));
                case QueryOperator.ContainsCI:
                    return Restrictions.InsensitiveLike(property, Convert.ToString(value), MatchMode.Anywhere);
                case QueryOperator.StartsWith:
                    return Restrictions.Like(property, Convert.ToString(value), MatchMode.Start);
                case QueryOperator.StartsWithCI:
                    return Restrictions.InsensitiveLike(property, Convert.ToString(value), MatchMode.Start);
                case QueryOperator.EndsWith:
                    return Restrictions.Like(property, Convert.ToString(value), MatchMode.End);
                case QueryOperator.EndsWithCI:
                    return Restrictions.InsensitiveLike(property, Convert.ToString(value), MatchMode.End);
                case QueryOperator.InList:
                    return Restrictions.In(property, Values(value));
                case QueryOperator.NotIn:
                    return Restrictions.Not(Restrictions.In(property, Values(value)));
                case QueryOperator.IsNull:
                    return Restrictions.IsNull(property);
                case QueryOperator.IsNotNull:
                    return Restrictions.IsNotNull(property);
                case QueryOperator.Between:
                    var range = Values(value);
                    // Two values are needed, low then high. Fewer throw, and extra ones are
                    // ignored. For example, [1, 10] gives 1 <= x <= 10.
                    return Restrictions.Between(property, range[0], range[1]);
                case QueryOperator.NotBetween:
                    var outside = Values(value);
                    return Restrictions.Not(Restrictions.Between(property, outside[0], outside[1]));
                default:
                    throw new NotSupportedException($"The query operator '{element.Operator}' of '{element.Key}' is not supported.");
            }
        }

        /// <summary>
        /// The value (each value of a list) as the type of the record's property that the key names: query lists that
        /// travel as JSON hand numbers over as Int64 and Guids as text.
        /// </summary>
        private static object ToPropertyType(ICriteria criteria, string key, object value)
        {
            // The type is followed along the key: "A.B" takes the type of property B on the type
            // of A. An unknown name ends as null, and the value then stays unconverted.
            var type = criteria.GetRootEntityTypeIfAvailable();
            foreach (var name in key.Split('.'))
            {
                var property = type?.GetProperty(name);
                type = property?.PropertyType;
            }

            if (type == null || value == null)
                return value;

            type = Nullable.GetUnderlyingType(type) ?? type;
            // A string is an IEnumerable of chars, so it is excluded here and kept as one value.
            if (!(value is string) && value is IEnumerable values)
                return values.Cast<object>().Select(item => Converted(item, type)).ToArray();

            return Converted(value, type);
        }

        private static object Converted(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            // Enums arrive either by name as text or by number through Enum.ToObject.
            if (type.IsEnum)
                return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value);
            if (type == typeof(Guid))
                return Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (!(value is IConvertible))
                return value;

            // For example, a JSON number read as Int64 5 becomes Int32 5 for an int property. A
            // value out of range throws OverflowException.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static object[] Values(object value)
        {
            // A single value, including a string, becomes a one-element array, so InList with "x"
            // gives IN ("x").
            if (value is string || !(value is IEnumerable values))
                return new[] { value };

            return values.Cast<object>().ToArray();
        }

        /// <summary>
        /// The criteria path of a key: "Descriptor.Category" joins the referenced record once, under its own name.
        /// </summary>
        private static string PropertyPath(ICriteria criteria, string key, HashSet<string> aliases)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("A query element has no key.", nameof(key));

            var dot = key.LastIndexOf('.');
            if (dot < 0)
                return key;

            var association = key.Substring(0, dot);
            // For example, "A.B.C" gives the association "A.B", the alias "A_B" and the path
            // "A_B.C". The left outer join keeps records that have no referenced record.
            var alias = association.Replace('.', '_');
            if (aliases.Add(alias))
                criteria.CreateAlias(association, alias, NHibernate.SqlCommand.JoinType.LeftOuterJoin);

            return alias + key.Substring(dot);
        }
    }
}
