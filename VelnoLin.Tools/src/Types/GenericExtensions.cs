using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Calls a generic method whose type arguments are known only at run time.
    /// </summary>
    public static class GenericExtensions
    {
        private const BindingFlags AnyMethod = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// The name of the method that <paramref name="methodCall"/> calls, for use with
        /// <see cref="CallGenericMethod{T,TResult}"/> without a string literal.
        /// </summary>
        public static string GetMethodName<T>(this T instance, Expression<Func<T, object>> methodCall)
        {
            if (methodCall == null)
            {
                throw new ArgumentNullException(nameof(methodCall));
            }

            var body = methodCall.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            if (body is MethodCallExpression call)
            {
                return call.Method.Name;
            }

            throw new ArgumentException("The expression must be a method call.", nameof(methodCall));
        }

        /// <summary>
        /// Calls the generic method <paramref name="methodName"/> of <typeparamref name="T"/> (public or
        /// not, static or on <paramref name="instance"/>) closed over <paramref name="typeArguments"/>,
        /// and returns its result when that is a <typeparamref name="TResult"/>, else the default.
        /// </summary>
        public static TResult CallGenericMethod<T, TResult>(this T instance, string methodName, object[] arguments, Type[] typeArguments)
        {
            if (methodName == null)
            {
                throw new ArgumentNullException(nameof(methodName));
            }

            typeArguments = typeArguments ?? Type.EmptyTypes;
            arguments = arguments ?? new object[0];
            var method = FindMethod(typeof(T), methodName, typeArguments.Length, arguments.Length)
                         ?? throw new MissingMethodException(typeof(T).FullName, methodName);

            var closed = method.MakeGenericMethod(typeArguments);
            object result;
            try
            {
                result = closed.Invoke(closed.IsStatic ? null : (object)instance, arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }

            return result is TResult typed ? typed : default(TResult);
        }

        private static MethodInfo FindMethod(Type type, string name, int typeArgumentCount, int argumentCount)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var method = current.GetMethods(AnyMethod | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.IsGenericMethodDefinition
                                         && m.GetGenericArguments().Length == typeArgumentCount
                                         && m.GetParameters().Length == argumentCount);
                if (method != null)
                {
                    return method;
                }
            }

            return null;
        }
    }
}
