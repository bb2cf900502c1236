using System;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts
{
    /// <summary>
    /// The view model of the home view; the layout manager builds it for the application model.
    /// </summary>
    public interface IHomeViewModel
    {
        /// <summary>
        /// The background image the home view shows.
        /// </summary>
        Uri ImageUri { get; }
    }
}
