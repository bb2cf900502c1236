using System;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// The home screen view model: the open orders and the reminders.
    /// </summary>
    public interface IHomeScreenViewModel
    {
        /// <summary>
        /// Reloads the open orders, as they may have changed while the screen was hidden.
        /// </summary>
        void RefreshOpenOrdersOnPhaseChanged();

        /// <summary>
        /// Selects the open order with the given id.
        /// </summary>
        void SelectOrder(Guid guid);
    }
}
