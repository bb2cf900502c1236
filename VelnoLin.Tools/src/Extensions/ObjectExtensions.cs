using System;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Null- and type-guarded calls on any object.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>Runs <paramref name="action"/> on <paramref name="instance"/> unless it is null.</summary>
        public static void InvokeOnInstanceIfNotNull<T>(this T instance, Action<T> action) where T : class
        {
            if (instance != null)
            {
                action?.Invoke(instance);
            }
        }

        /// <summary>The result of <paramref name="func"/> on <paramref name="instance"/>, or default when the instance is null.</summary>
        public static TResult InvokeOnInstanceIfNotNull<T, TResult>(this T instance, Func<T, TResult> func) where T : class
        {
            return instance != null && func != null ? func(instance) : default;
        }

        /// <summary>Runs <paramref name="action"/> when <paramref name="instance"/> is a <typeparamref name="T"/>; returns whether it ran.</summary>
        public static bool InvokeIfTypeIs<T>(this object instance, Action<T> action)
        {
            if (instance is T typed && action != null)
            {
                action(typed);
                return true;
            }

            return false;
        }

        /// <summary>The result of <paramref name="func"/> when <paramref name="instance"/> is a <typeparamref name="T"/>, else default.</summary>
        public static TResult InvokeIfTypeIs<T, TResult>(this object instance, Func<T, TResult> func)
        {
            return instance is T typed && func != null ? func(typed) : default;
        }

        /// <summary>The result of <paramref name="selector"/> on <paramref name="instance"/>, or <paramref name="defaultValue"/> when the instance is null.</summary>
        public static TResult GetValueOrDefault<T, TResult>(this T instance, Func<T, TResult> selector, TResult defaultValue = default) where T : class
        {
            return instance != null ? selector(instance) : defaultValue;
        }
    }
}
