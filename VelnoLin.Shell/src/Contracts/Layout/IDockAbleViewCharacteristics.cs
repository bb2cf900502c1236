using System;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// What the dock host reads from a dockable view.
    /// </summary>
    public interface IDockAbleViewCharacteristics
    {
        string ViewTitle { get; }

        Uri PreviewUri { get; }

        bool RemainVisibleInFullscreenMode { get; }

        /// <summary>
        /// The view's state and size; starts from the view's default.
        /// </summary>
        DockableViewConfiguration ViewConfiguration { get; }
    }
}
