using System.Collections.Generic;
using VelnoLin.Tools.Context;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Keeps the views that modules register, per region (context category), for the shell that
    /// shows them.
    /// </summary>
    public interface ILayoutManager
    {
        /// <summary>
        /// The workspace view shown last, or null when no workspace view is registered.
        /// </summary>
        LayoutableView CurrentWorkspace { get; }

        /// <summary>
        /// Registers the view in its region; a view registered already is shown again (see <see cref="ShowView"/>).
        /// </summary>
        void RegisterView(LayoutableView layoutableView);

        /// <summary>
        /// Registers the view unless it is registered already; false when it was.
        /// </summary>
        bool TryRegisterView(LayoutableView layoutableView);

        /// <summary>
        /// Removes the view. Throws when it is not registered.
        /// </summary>
        void UnregisterView(LayoutableView layoutableView);

        /// <summary>
        /// Removes the view if it is registered; false when it was not.
        /// </summary>
        bool TryUnregisterView(LayoutableView layoutableView);

        /// <summary>
        /// Brings the view to the front of its region, registering it first if needed.
        /// </summary>
        void ShowView(LayoutableView layoutableView);

        IEnumerable<LayoutableView> GetRegisteredViews();

        IEnumerable<LayoutableView> GetRegisteredViewsByCategory(ContextCategory category);

        /// <summary>
        /// The registered view with the id, or null.
        /// </summary>
        LayoutableView GetRegisteredViewById(string id);

        /// <summary>
        /// Builds the view model for the model and the view for the view model, and wraps the view
        /// for the given region. The view is not registered.
        /// </summary>
        LayoutableView CreateLayoutableView<TView, TViewModel, TModel>(ContextCategory category, TModel model, string description = null);
    }
}
