using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.ToolsArea
{
    /// <summary>
    /// Provides information about a registered tool.
    /// </summary>
    public abstract class ToolInfo
    {

        /// <summary>
        /// Gets the section key of the tool that the tool belongs to.
        /// </summary>
        public Guid SectionKey { get; protected set; }

        /// <summary>
        /// Gets the icon of the tool.
        /// </summary>
        public Uri Icon { get; protected set; }

        /// <summary>
        /// Gets the display name of the tool that is shown to the user.
        /// </summary>
        public string DisplayName { get; protected set; }

        /// <summary>
        /// Gets the order hint for ordering all tools in this section.
        /// </summary>
        public int OrderHint { get; protected set; }

        /// <summary>
        /// Gets a factory method for creating the view (or views) of the tool.
        /// </summary>
        public Func<UIElement> ViewFactory { get; protected set; }

        /// <summary>
        /// Gets an action for closing the specified view.
        /// </summary>
        public Action<UIElement> CloseView { get; protected set; }
    }

    /// <summary>
    /// Provides information about a registered tool with a typed view.
    /// </summary>
    /// <typeparam name="T">Type of the view.</typeparam>
    public class ToolInfo<T> : ToolInfo where T : UIElement
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ToolInfo{T}" /> class.
        /// </summary>
        /// <param name="sectionKey">The section key of the tool that the tool belongs to.</param>
        /// <param name="displayName">The display name of the tool that is shown to the user.</param>
        /// <param name="orderHint">The order hint for ordering all tools in this section.</param>
        /// <param name="viewFactory">A factory method for creating the view (or views) of the tool.</param>
        /// <param name="closeView">An action for closing the specified view.</param>
        /// <param name="icon">The icon of the tool</param>
        public ToolInfo(Guid sectionKey, string displayName, int orderHint, Func<T> viewFactory, Action<T> closeView, Uri icon = null)
        {
            // No argument is checked, and the icon is optional and may stay null.
            Icon = icon;
            SectionKey = sectionKey;
            DisplayName = displayName;
            OrderHint = orderHint;
            ViewFactory = viewFactory;
            // The wrapper casts the untyped view back to T, so closing a view of another type
            // throws InvalidCastException; a null closeView fails only when the wrapper runs.
            CloseView = (v) => closeView((T)v);
        }
    }
}
