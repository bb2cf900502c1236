/*
 * Declares a marker attribute with no members that can be placed on types, members, parameters,
 * delegates and generic parameters.
 */
using System;

namespace Evvovik.SystemHealth.ClientModule.Annotations
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field |
        AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate |
        AttributeTargets.GenericParameter)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
