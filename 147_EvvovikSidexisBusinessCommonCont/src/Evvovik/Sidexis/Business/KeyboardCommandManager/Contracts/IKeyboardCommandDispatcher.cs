/*
 * Contract for adding and removing keyboard command bindings, each given as a
 * KeyboardCommandBindingItem.
 */
using Evvovik.Business.KeyboardCommandManager.Contracts;


namespace Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts
{
    public interface IKeyboardCommandDispatcher
    {
        void RegisterKeyboardCommand(KeyboardCommandBindingItem keyboardCommandBindingItem);

        void DeRegisterKeyboardCommand(KeyboardCommandBindingItem keyboardCommandBindingItem);
    }
}
