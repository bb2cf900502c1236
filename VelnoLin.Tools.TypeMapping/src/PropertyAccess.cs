using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Resolves the property a map entry names and reads or writes it by name, also on interface
    /// types, whose properties are declared on the inherited interfaces.
    /// </summary>
    internal static class PropertyAccess
    {
        public static string GetPropertyName(LambdaExpression expression)
        {
            Expression body = expression.Body;
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
                body = unary.Operand;

            if (body is MemberExpression member && member.Member is PropertyInfo)
                return member.Member.Name;

            throw new ArgumentException($"'{expression}' does not select a property.", nameof(expression));
        }

        public static PropertyInfo Find(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            PropertyInfo property = type.GetProperty(name, flags);
            if (property != null)
                return property;

            return type.GetInterfaces()
                .Select(i => i.GetProperty(name, flags))
                .FirstOrDefault(p => p != null);
        }

        /// <summary>
        /// Writes the value into the property of the target's runtime type; a property without a
        /// setter is left as it is, since its value follows from other properties.
        /// </summary>
        public static void SetIfWritable(object target, string name, object value)
        {
            PropertyInfo property = Find(target.GetType(), name);
            if (property == null)
                throw new InvalidOperationException($"Type '{target.GetType()}' has no property '{name}'.");

            MethodInfo setter = property.GetSetMethod(true);
            if (setter == null)
                return;

            setter.Invoke(target, new[] { value });
        }
    }
}
