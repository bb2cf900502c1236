namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
    /// How a query element compares a property with its value. The callers and the serializer use
    /// several names for one comparison (EqualTo, IsEqual ...); such a name shares the value of the
    /// first, so a query keeps its meaning whichever name built it.
    /// </summary>
    public enum QueryOperator
    {
        Equal = 0,

        /// <summary>Same value as <see cref="Equal"/>.</summary>
        EqualTo = Equal,

        /// <summary>Same value as <see cref="Equal"/>.</summary>
        Equals = Equal,

        /// <summary>Same value as <see cref="Equal"/>.</summary>
        IsEqual = Equal,

        Unequal = 1,

        /// <summary>Same value as <see cref="Unequal"/>.</summary>
        DoesNotEqual = Unequal,

        /// <summary>Same value as <see cref="Unequal"/>.</summary>
        IsNotEqual = Unequal,

        /// <summary>Same value as <see cref="Unequal"/>.</summary>
        Not = Unequal,

        /// <summary>Same value as <see cref="Unequal"/>.</summary>
        NotEqual = Unequal,

        /// <summary>Same value as <see cref="Unequal"/>.</summary>
        NotEqualTo = Unequal,

        /// <summary>Same value as <see cref="Unequal"/>.</summary>
        NotEquals = Unequal,

        LowerThan = 2,

        /// <summary>Same value as <see cref="LowerThan"/>.</summary>
        IsLessThan = LowerThan,

        /// <summary>Same value as <see cref="LowerThan"/>.</summary>
        Less = LowerThan,

        /// <summary>Same value as <see cref="LowerThan"/>.</summary>
        LessThan = LowerThan,

        GreaterThan = 3,

        /// <summary>Same value as <see cref="GreaterThan"/>.</summary>
        Greater = GreaterThan,

        /// <summary>Same value as <see cref="GreaterThan"/>.</summary>
        IsGreaterThan = GreaterThan,

        /// <summary>Same value as <see cref="GreaterThan"/>.</summary>
        MoreThan = GreaterThan,

        LessOrEqual = 4,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        EqualOrLess = LessOrEqual,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        IsLessThanOrEqualTo = LessOrEqual,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        LessOrEquals = LessOrEqual,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        LessThanEqualTo = LessOrEqual,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        LessThanEquals = LessOrEqual,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        LessThanOrEqual = LessOrEqual,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        LessThanOrEqualTo = LessOrEqual,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        LessThanOrEquals = LessOrEqual,

        /// <summary>Same value as <see cref="LessOrEqual"/>.</summary>
        SmallerOrEqualThan = LessOrEqual,

        GreaterOrEqualThan = 5,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        EqualOrGreater = GreaterOrEqualThan,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        GreaterOrEquals = GreaterOrEqualThan,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        GreaterThanEqualTo = GreaterOrEqualThan,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        GreaterThanEquals = GreaterOrEqualThan,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        GreaterThanOrEqual = GreaterOrEqualThan,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        GreaterThanOrEqualTo = GreaterOrEqualThan,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        GreaterThanOrEquals = GreaterOrEqualThan,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        IsGreaterThanOrEqualTo = GreaterOrEqualThan,

        /// <summary>Same value as <see cref="GreaterOrEqualThan"/>.</summary>
        MoreThanOrEqual = GreaterOrEqualThan,

        Like = 6,

        Contains = 7,

        /// <summary>Same value as <see cref="Contains"/>.</summary>
        StringContains = Contains,

        InList = 8,

        /// <summary>Same value as <see cref="InList"/>.</summary>
        In = InList,

        /// <summary>Same value as <see cref="InList"/>.</summary>
        IsContainedWithin = InList,

        /// <summary>Same value as <see cref="InList"/>.</summary>
        OnlyIn = InList,

        IsNull = 9,

        /// <summary>Same value as <see cref="IsNull"/>.</summary>
        Null = IsNull,

        IsNotNull = 10,

        NotIn = 11,

        /// <summary>Same value as <see cref="NotIn"/>.</summary>
        IsNotContainedWithin = NotIn,

        StartsWith = 12,

        EndsWith = 13,

        NotContains = 14,

        /// <summary>Same value as <see cref="NotContains"/>.</summary>
        DoesNotContain = NotContains,

        Between = 15,

        /// <summary>Same value as <see cref="Between"/>.</summary>
        InclusiveRange = Between,

        /// <summary>Same value as <see cref="Between"/>.</summary>
        IsBetween = Between,

        /// <summary>Same value as <see cref="Between"/>.</summary>
        IsBetweenInclusive = Between,

        NotBetween = 16,

        Is = 17,

        Add = 18,

        And = 19,

        And1 = 20,

        Any = 21,

        Change = 22,

        ContainsAllOf = 23,

        ContainsAnyOf = 24,

        ContainsCI = 25,

        ContainsTargetRelated = 26,

        DoesNotRegEx = 27,

        EndsWithCI = 28,

        EqualCI = 29,

        ExactIsNotSupported = 30,

        ExclusiveRange = 31,

        Exists = 32,

        HasAll = 33,

        HasAny = 34,

        HasSubset = 35,

        Intersects = 36,

        IntersectsStrict = 37,

        IsBetweenExclusive = 38,

        IsFullyIdenticalTo = 39,

        IsIdenticalTo = 40,

        IsNotIdenticalTo = 41,

        IsSimilarTo = 42,

        IsTargetRelated = 43,

        KeyValuePair = 44,

        Multiply = 45,

        None = 46,

        NotEqualCI = 47,

        NotLike = 48,

        Or = 49,

        RegEx = 50,

        StartsWithCI = 51,

        StringEquals = 52,

        Unset = 53,

        Xnor = 54,

        Xor = 55
    }
}
