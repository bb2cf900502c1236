using System;
using System.Windows.Input;

namespace VelnoLin.Tools.Commands
{
    /// <summary>
    /// Joins commands to WPF's <see cref="CommandManager.RequerySuggested"/>, so that
    /// <see cref="CommandManager.InvalidateRequerySuggested"/> makes bound controls ask
    /// CanExecute again. Where WPF is not loaded (no PresentationCore) nothing is joined.
    /// </summary>
    public static class CommandRequery
    {
        private static readonly bool IsWpfAvailable =
            Type.GetType("System.Windows.Input.CommandManager, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false) != null;

        public static void Subscribe(EventHandler handler)
        {
            if (IsWpfAvailable && handler != null)
            {
                WpfRequery.Add(handler);
            }
        }

        public static void Unsubscribe(EventHandler handler)
        {
            if (IsWpfAvailable && handler != null)
            {
                WpfRequery.Remove(handler);
            }
        }

        // Kept apart so that PresentationCore is only loaded when it is there.
        private static class WpfRequery
        {
            public static void Add(EventHandler handler) => CommandManager.RequerySuggested += handler;

            public static void Remove(EventHandler handler) => CommandManager.RequerySuggested -= handler;
        }
    }
}
