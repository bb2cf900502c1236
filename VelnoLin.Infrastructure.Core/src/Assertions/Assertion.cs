using System;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.Assertions
{
    /// <summary>
    /// Checks of arguments and state. Every failed check throws an <see cref="AssertionException"/>
    /// whose message names the checked value; a passed check does nothing.
    /// </summary>
    public static class Assertion
    {
        /// <summary>Throws when <paramref name="value"/> is null.</summary>
        public static void NotNull(object value, string name)
        {
            if (value == null)
            {
                throw new AssertionException($"Value must not be null: {name}");
            }
        }

        /// <summary>Throws when <paramref name="value"/> is null; the name is read from the lambda (<c>() => value</c>).</summary>
        public static void NotNull<T>(T value, Expression<Func<T>> nameExpression)
        {
            if (value == null)
            {
                throw new AssertionException($"Value must not be null: {NameOf(nameExpression)}");
            }
        }

        /// <summary>Throws when <paramref name="value"/> is null or empty.</summary>
        public static void NotNullOrEmpty(string value, string name)
        {
            if (value == null)
            {
                throw new AssertionException($"Value must not be null: {name}");
            }

            if (value.Length == 0)
            {
                throw new AssertionException($"String must not be empty: {name}");
            }
        }

        /// <summary>Throws when <paramref name="value"/> is null or empty; the name is read from the lambda.</summary>
        public static void NotNullOrEmpty(string value, Expression<Func<string>> nameExpression)
        {
            NotNullOrEmpty(value, NameOf(nameExpression));
        }

        /// <summary>Throws when <paramref name="value"/> is null, empty or consists of white-space only.</summary>
        public static void NotNullOrWhiteSpace(string value, string name)
        {
            NotNullOrEmpty(value, name);

            if (string.IsNullOrWhiteSpace(value))
            {
                throw new AssertionException($"String must not be whitespace: {name}");
            }
        }

        /// <summary>Throws when <paramref name="value"/> is null, empty or white-space; the name is read from the lambda.</summary>
        public static void NotNullOrWhiteSpace(string value, Expression<Func<string>> nameExpression)
        {
            NotNullOrWhiteSpace(value, NameOf(nameExpression));
        }

        /// <summary>Throws when <paramref name="condition"/> is false.</summary>
        public static void IsTrue(bool condition)
        {
            if (!condition)
            {
                throw new AssertionException("Assertion failed. Expression validation failed.");
            }
        }

        /// <summary>Throws with <paramref name="message"/> when <paramref name="condition"/> is false.</summary>
        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                throw new AssertionException($"Assertion failed. {message}");
            }
        }

        /// <summary>Throws with <paramref name="message"/> when <paramref name="condition"/> is true.</summary>
        public static void IsFalse(bool condition, string message)
        {
            IsTrue(!condition, message);
        }

        /// <summary>Same as <see cref="IsTrue(bool, string)"/>.</summary>
        public static void Assert(bool condition, string message)
        {
            IsTrue(condition, message);
        }

        private static string NameOf(LambdaExpression expression)
        {
            return expression == null ? null : ExpressionMemberName.Of(expression);
        }
    }
}
