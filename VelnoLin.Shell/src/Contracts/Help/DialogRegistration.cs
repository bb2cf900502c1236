using System;
using System.Windows;

namespace VelnoLin.Shell.Contracts.Help
{
    /// <summary>
    /// One about-menu entry. DialogControl builds a new control from the factory on every read.
    /// </summary>
    public class DialogRegistration
    {
        private readonly Func<UIElement> _dialogControlFactory;

        public DialogRegistration(string menuEntryText, Func<UIElement> dialogControlFactory, bool canContentScroll)
        {
            MenuEntryText = menuEntryText;
            _dialogControlFactory = dialogControlFactory;
            CanContentScroll = canContentScroll;
        }

        public string MenuEntryText { get; }

        public bool CanContentScroll { get; }

        public UIElement DialogControl => _dialogControlFactory();
    }
}
