using System;

namespace Evvovik.Business.HomeScreen.Contracts
{
    /// <summary>
    /// The home screen: shown by registering no patient.
    /// </summary>
    public interface IHomeScreen
    {
        /// <summary>
        /// Whether the home screen can be shown now.
        /// </summary>
        bool CanShowHomeScreen { get; }

        /// <summary>
        /// Shows the home screen, selecting the given order if one is given.
        /// </summary>
        void ShowHomeScreen(Guid? orderToSelect = null);
    }
}
