namespace VelnoLin.Tools.Extensions.Query
{
    /// <summary>
    /// How the entries and sub-lists of a query list are combined. The serializer's names for the same kinds share their values (wire 1 is the AND kind, 2 the OR kind, 3 the NOT kind).
    /// </summary>
    public enum QueryListType
    {
        TopLayer = 0,

        AndList = 1,

        /// <summary>Same value as <see cref="AndList"/>.</summary>
        And = AndList,

        /// <summary>Same value as <see cref="AndList"/>.</summary>
        AndQueryList = AndList,

        /// <summary>Same value as <see cref="AndList"/>.</summary>
        Inclusive = AndList,

        /// <summary>Same value as <see cref="AndList"/>.</summary>
        Query = AndList,

        OrList = 2,

        /// <summary>Same value as <see cref="OrList"/>.</summary>
        Or = OrList,

        /// <summary>Same value as <see cref="OrList"/>.</summary>
        OrQueryList = OrList,

        /// <summary>Same value as <see cref="OrList"/>.</summary>
        OrQuery = OrList,

        Not = 3,

        /// <summary>Same value as <see cref="Not"/>.</summary>
        NotQuery = Not,

        /// <summary>Same value as <see cref="Not"/>.</summary>
        Exclusive = Not,

        /// <summary>Same value as <see cref="Not"/>.</summary>
        SubLogicalQuery = Not
    }
}
