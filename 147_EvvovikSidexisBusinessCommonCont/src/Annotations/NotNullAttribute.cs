namespace Evvovik.Sidexis.Business.Common.Contracts.Annotations
{
    using System;

    /// <summary>
    /// The marked element's value is never <c>null</c> (code analysis only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
