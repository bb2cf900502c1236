using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.ActionQuery
{
    /// <summary>
    /// An objection against a queried action (closing, removing ...). An objection lets the caller
    /// ask the user; a <see cref="QueryRejection"/> forbids the action.
    /// </summary>
    public class QueryObjection
    {
        /// <summary>No objections.</summary>
        public static readonly IEnumerable<QueryObjection> None = Enumerable.Empty<QueryObjection>();

        public QueryObjection(string description)
        {
            Description = description ?? string.Empty;
        }

        /// <summary>Why the action is objected to (shown to the user).</summary>
        public string Description { get; }

        /// <summary>This objection as a sequence of one.</summary>
        public IEnumerable<QueryObjection> AsEnumerable()
        {
            return new[] { this };
        }

        public override string ToString() => Description;
    }

    /// <summary>
    /// An objection that forbids the action.
    /// </summary>
    public class QueryRejection : QueryObjection
    {
        /// <summary>Rejects an action the object does not implement.</summary>
        public static readonly QueryRejection NotImplemented = new QueryRejection("The action is not implemented.");

        public QueryRejection(string description) : base(description)
        {
        }
    }

    /// <summary>
    /// Evaluation of the objections a query returned.
    /// </summary>
    public static class QueryObjectionExtensions
    {
        /// <summary>True when there is no objection (a null sequence counts as none).</summary>
        public static bool IsUnobjected(this IEnumerable<QueryObjection> objections)
        {
            return objections == null || !objections.Any(objection => objection != null);
        }

        /// <summary>True when there is at least one objection or rejection.</summary>
        public static bool IsObjected(this IEnumerable<QueryObjection> objections)
        {
            return !objections.IsUnobjected();
        }

        /// <summary>True when at least one objection is a <see cref="QueryRejection"/>.</summary>
        public static bool IsRejected(this IEnumerable<QueryObjection> objections)
        {
            return objections != null && objections.OfType<QueryRejection>().Any();
        }
    }
}
