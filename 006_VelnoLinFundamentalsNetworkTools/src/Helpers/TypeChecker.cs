/*
 * Reflection helpers that test for a closed IEnumerable<T> interface and for Nullable<T>, and that
 * name a nullable type's underlying type.
 */
using System;
using System.Linq;

namespace VelnoLin.Fundamentals.NetworkTools.Helpers
{
    public static class TypeChecker
    {
        public static bool IsEnumerable(this object instance)
        {
            return instance.GetType().GetInterfaces().Any(type => type.IsGenericType &&
                                                        type.GetGenericTypeDefinition() ==
                                                        typeof(System.Collections.Generic.IEnumerable<>));
        }

        public static bool IsNullable(this System.Type instance)
        {
            // typeof(int?) gives true, while typeof(int) and reference types give false.
            return Nullable.GetUnderlyingType(instance) != null && instance.GenericTypeArguments.Any();
        }

        public static string GetUnderlyingTypeName(this System.Type instance)
        {
            // Returns "Int32" for typeof(int?) and an empty string for any type that is not
            // Nullable<T>.
            return Nullable.GetUnderlyingType(instance)?.Name ?? string.Empty;
        }

        public static bool IsEnumerableType(this Type instance)
        {
            // GetInterfaces lists only inherited interfaces, so List<int> and string match but
            // typeof(IEnumerable<int>) itself does not.
            return instance.GetInterfaces().Any(type => type.IsGenericType &&
                                                        type.GetGenericTypeDefinition() ==
                                                        typeof(System.Collections.Generic.IEnumerable<>));
        }
    }
}
