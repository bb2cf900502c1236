using System;
using System.Collections.Generic;
using System.Windows;

namespace VelnoLin.Shell.Contracts.Help
{
    /// <summary>
    /// Keeps the entries of the about menu; each entry builds its dialog content on demand.
    /// </summary>
    public interface IAboutDialogRegistrar
    {
        IEnumerable<DialogRegistration> Registrations { get; }

        /// <summary>
        /// Raised after an entry is added.
        /// </summary>
        event Action RegistrationsChanged;

        void RegisterDialogFactory(string menuEntryText, Func<UIElement> dialogControlFactory, bool canContentScroll);
    }
}
