/*
 * Guard helpers that check a precondition and throw a plain System.Exception whose message names
 * the failed check, returning normally when the check holds. NotNullOrWhiteSpace runs the same
 * null and empty checks as NotNullOrEmpty before scanning characters, so each kind of failure
 * keeps its own message. Every member is marked Obsolete.
 */
using System;

namespace Evvovik.Api.Common.V2
{
    [Obsolete("!!! Don't use for new implementations. Refactoring candidate")]
    internal static class Assertion
    {
        [Obsolete("!!! Don't use for new implementations. Refactoring candidate")]
        public static void NotNull(object instance, string name)
        {
            if (instance == null)
            {
                throw new Exception($"Value must not be null: {name}");
            }
        }

        [Obsolete("!!! Don't use for new implementations. Refactoring candidate")]
        public static void NotNullOrEmpty(string instance, string name)
        {
            if (instance == null)
            {
                throw new Exception($"Value must not be null: {name}");
            }
            if (instance.Length == 0)
            {
                throw new Exception($"String must not be empty: {name}");
            }
        }

        [Obsolete("!!! Don't use for new implementations. Refactoring candidate")]
        public static void NotNullOrWhiteSpace(string instance, string name)
        {
            if (instance == null)
            {
                throw new Exception($"Value must not be null: {name}");
            }
            // Needed before the scan: an empty string would leave isWhitespace true and be
            // reported as whitespace instead of empty.
            if (instance.Length == 0)
            {
                throw new Exception($"String must not be empty: {name}");
            }
            var isWhitespace = true;
            // Stops at the first non-whitespace character: for "  a" the flag turns false at index
            // 2 and nothing is thrown, while a tab followed by a space keeps it true and throws.
            foreach (var ch in instance)
            {
                if (char.IsWhiteSpace(ch) == false)
                {
                    isWhitespace = false;
                    break;
                }
            }
            if (isWhitespace)
            {
                throw new Exception($"String must not be whitespace: {name}");
            }
        }

        [Obsolete("!!! Don't use for new implementations. Refactoring candidate")]
        public static void IsTrue(bool condition)
        {
            if (condition == false)
            {
                // Fixed text with no caller context; the overload below appends the caller's
                // message.
                throw new Exception($"Assertion failed. Expression validation failed.");
            }
        }

        [Obsolete("!!! Don't use for new implementations. Refactoring candidate")]
        public static void IsTrue(bool condition, string message)
        {
            if (condition == false)
            {
                throw new Exception($"Assertion failed. {message}");
            }
        }
    }
}
