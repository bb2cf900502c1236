using System;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Runs an optional callback: nothing happens when it is null.
    /// </summary>
    public static class DelegateInvokeExtensions
    {
        public static void InvokeIfNotNull(this Action action)
        {
            action?.Invoke();
        }

        public static void InvokeIfNotNull<T>(this Action<T> action, T argument)
        {
            action?.Invoke(argument);
        }

        public static void InvokeIfNotNull<T1, T2>(this Action<T1, T2> action, T1 argument1, T2 argument2)
        {
            action?.Invoke(argument1, argument2);
        }
    }
}
