using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Shell.Contracts.Help;

namespace VelnoLin.Shell.Help
{
    /// <summary>
    /// Keeps the about-menu entries in registration order.
    /// </summary>
    public class AboutDialogRegistrar : IAboutDialogRegistrar
    {
        private readonly object _sync = new object();
        private readonly List<DialogRegistration> _registrations = new List<DialogRegistration>();

        public event Action RegistrationsChanged;

        public IEnumerable<DialogRegistration> Registrations
        {
            get
            {
                lock (_sync)
                {
                    return _registrations.ToList();
                }
            }
        }

        public void RegisterDialogFactory(string menuEntryText, Func<UIElement> dialogControlFactory, bool canContentScroll)
        {
            if (dialogControlFactory == null)
            {
                throw new ArgumentNullException(nameof(dialogControlFactory));
            }

            lock (_sync)
            {
                _registrations.Add(new DialogRegistration(menuEntryText, dialogControlFactory, canContentScroll));
            }

            RegistrationsChanged?.Invoke();
        }
    }
}
