using System.Collections.Generic;

namespace VelnoLin.Shell.Contracts.Help
{
    /// <summary>
    /// Keeps the global help entries (help menu) and the context help of the views, and opens them.
    /// </summary>
    public interface IHelpManager
    {
        /// <summary>
        /// The registered global help entries, in registration order.
        /// </summary>
        IEnumerable<HelpItem> AvailableGlobalHelpItems { get; }

        void RegisterGlobalHelpItem(string helpFileName, string title);

        /// <summary>
        /// Registers a global help entry that also has an online version at <paramref name="onlineHelpUrl"/>.
        /// </summary>
        void RegisterGlobalHelpItem(string helpFileName, string title, string onlineHelpUrl);

        /// <summary>
        /// Registers the help shown for a view with the given description.
        /// </summary>
        void RegisterContextHelpItem(string description, HelpItem helpItem);

        /// <summary>
        /// Opens the context help registered for the description, with the keyword if given; does
        /// nothing when none is registered.
        /// </summary>
        void ShowContextHelpItem(string description, string keyword = null);

        void ShowGlobalHelpItem(HelpItem helpItem);
    }
}
