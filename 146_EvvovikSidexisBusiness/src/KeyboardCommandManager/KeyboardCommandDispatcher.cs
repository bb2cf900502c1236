/*
 * Routes key presses from every WPF window to command bindings registered by other code, grouping
 * the bindings by the name of their host control. The constructor hooks KeyDown at class level for
 * all windows, and the register and deregister methods maintain the shared name-to-list dictionary
 * that the key handler reads. On each key press the handler gathers every binding whose key and
 * modifiers match and tries at most one of them. It looks first for a Priority binding, then
 * InTransition, then Handled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Dialog;
using Evvovik.Business.KeyboardCommandManager.Contracts;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

namespace Evvovik.Sidexis.Business.KeyboardCommandManager
{
    public class KeyboardCommandDispatcher : IKeyboardCommandDispatcher
    {
        /// <summary>
        /// Keyed by HostControl.Name, so controls that share a name also share one binding list.
        /// Deregistering a control's last binding leaves an empty list behind.
        /// </summary>
        private Dictionary<string, List<KeyboardCommandBindingItem>> _kbcDictionary;
        private ILogger _logger;




        public KeyboardCommandDispatcher(ILoggerService logService)
        {
            this._logger = logService.GetLogger(this.GetType());
            this._kbcDictionary = new Dictionary<string, List<KeyboardCommandBindingItem>>();
            // Passing true for handledEventsToo makes WPF deliver key presses that were already
            // marked handled. HandleKeyDown then drops those itself.
            EventManager.RegisterClassHandler(typeof(Window), Keyboard.KeyDownEvent, new KeyEventHandler(this.HandleKeyDown), true);
        }




        public void DeRegisterKeyboardCommand(KeyboardCommandBindingItem keyboardCommandBindingItem)
        {
            // Unknown host names are ignored. Removal relies on the binding's Equals, the same
            // test that registration uses for duplicates.
            if (!this._kbcDictionary.ContainsKey(keyboardCommandBindingItem.HostControl.Name))
            {
                return;
            }

            this._kbcDictionary[keyboardCommandBindingItem.HostControl.Name].Remove(keyboardCommandBindingItem);
        }

        public void RegisterKeyboardCommand(KeyboardCommandBindingItem keyboardCommandBindingItem)
        {
            if (!this._kbcDictionary.ContainsKey(keyboardCommandBindingItem.HostControl.Name))
            {
                this._kbcDictionary.Add(keyboardCommandBindingItem.HostControl.Name, new List<KeyboardCommandBindingItem>());
            }

            // A binding equal to one already in the list is not added again, so registering twice
            // has no extra effect.
            if (this._kbcDictionary[keyboardCommandBindingItem.HostControl.Name].Any(item => item.Equals(keyboardCommandBindingItem)))
            {
                return;
            }

            this._kbcDictionary[keyboardCommandBindingItem.HostControl.Name].Add(keyboardCommandBindingItem);
        }

        /// <summary>
        /// Event handling logic for the application-level <see cref='KeyDown' />
        /// event.
        /// </summary>
        /// <param name='sender'>The source object of the event.</param>
        /// <param name='e'>A <see cref='KeyEventArgs' /> that contains the event
        /// data.</param>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e is null)
            {
                return;
            }

            if (e.Handled)
            {
                return;
            }

            var handled = false;
            var isInputElementFocused = VisualHelpers.IsInputFieldFocussed();

            var key = e.Key;
            var modifierKeys = Keyboard.Modifiers;
            // While any visible ModalDialogWindow exists, every key press is logged and ignored,
            // so no binding fires behind the dialog.
            var isModalWindowShown = Application.Current.Windows.OfType<ModalDialogWindow>().Any(window => window.IsVisible);
            if (isModalWindowShown)
            {
                this._logger.Debug(string.Format("Ignored Key event <{0}/{1}> due to modal dialog is visible", key, modifierKeys));
                return;
            }

            // The bindings of all host controls are flattened into one list. A match needs the
            // exact modifier set, so Ctrl+Shift+S does not match a Ctrl+S binding.
            var handler = this._kbcDictionary.Values
                .SelectMany(item => item)
                .Where(x => x.ModifierKeys == modifierKeys && x.Key == key)
                .ToList();

            var priorityandler = handler.FirstOrDefault(x => x.Priority == KeyboardEventPriority.Priority);
            if (priorityandler != null)
            {
                // The handled flag passed here stays false; nothing in this method changes it. The
                // second argument tells the binding whether an input field has focus.
                if (priorityandler.CanExecute.Invoke(handled, isInputElementFocused))
                {
                    this._logger.Debug(string.Format("Key event <{0}/{1}> will be handled with priority by <{2}>", key, modifierKeys, priorityandler.GetType()));
                    priorityandler.Execute.Invoke(e);
                }

                // Once a Priority binding matches, the lower tiers are never tried. For example,
                // if the Priority binding for Ctrl+S refuses in CanExecute, a Handled binding for
                // Ctrl+S still does not run.
                return;
            }

            var isInTransitionHandler = handler.FirstOrDefault(x => x.Priority == KeyboardEventPriority.InTransition); ;
            if (isInTransitionHandler != null)
            {
                if (isInTransitionHandler.CanExecute.Invoke(handled, isInputElementFocused))
                {
                    this._logger.Debug(string.Format("Key event <{0}/{1}> will be handled in order by <{2}>", key, modifierKeys, isInTransitionHandler.GetType()));
                    isInTransitionHandler.Execute.Invoke(e);
                }

                return;
            }

            var handledHandler = handler.FirstOrDefault(x => x.Priority == KeyboardEventPriority.Handled); ;
            // The null-conditional comparison with true skips this branch both when no Handled
            // binding exists and when its CanExecute refuses.
            if (handledHandler?.CanExecute.Invoke(handled, isInputElementFocused) == true)
            {
                this._logger.Debug(string.Format("Key event <{0}/{1}> will be handled delayed by <{2}>", key, modifierKeys, handledHandler.GetType()));
                handledHandler.Execute.Invoke(e);
                return;
            }
        }
    }
}
