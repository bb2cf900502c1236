using System;
using System.Windows;

namespace VelnoLin.Shell.Contracts.ToolsArea
{
    /// <summary>
    /// A tool of the tools area: where it is listed and how its view is built and closed.
    /// </summary>
    public abstract class ToolInfo
    {
        public string Key { get; protected set; }

        public Guid SectionKey { get; protected set; }

        public string DisplayName { get; protected set; }

        public Uri Icon { get; protected set; }

        public int OrderHint { get; protected set; }

        public Func<UIElement> ViewFactory { get; protected set; }

        public Action<UIElement> CloseView { get; protected set; }

        /// <summary>
        /// Whether the view may be closed now.
        /// </summary>
        public Func<UIElement, bool> CanCloseView { get; protected set; }
    }

    /// <summary>
    /// A tool whose view is of type <typeparamref name="T"/>.
    /// </summary>
    public class ToolInfo<T> : ToolInfo where T : UIElement
    {
        public ToolInfo(Guid sectionKey, string displayName, Func<T> viewFactory, Action<T> closeView, Uri icon, int orderHint)
            : this(null, sectionKey, displayName, viewFactory, closeView, null, orderHint)
        {
            Icon = icon;
        }

        /// <param name="canClose">Whether the view may be closed; null: always.</param>
        public ToolInfo(string key, Guid sectionKey, string displayName, Func<T> viewFactory, Action<T> close, Func<T, bool> canClose, int order = 0)
        {
            if (viewFactory == null)
            {
                throw new ArgumentNullException(nameof(viewFactory));
            }

            Key = key ?? displayName;
            SectionKey = sectionKey;
            DisplayName = displayName;
            OrderHint = order;
            ViewFactory = () => viewFactory();
            CloseView = view => close?.Invoke((T)view);
            CanCloseView = view => canClose == null || canClose((T)view);
        }
    }
}
