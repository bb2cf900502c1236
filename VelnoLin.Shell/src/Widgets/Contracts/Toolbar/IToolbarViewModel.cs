using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts.Toolbar
{
    /// <summary>
    /// What a toolbar view shows: the toolbar's name and the views of its widgets.
    /// </summary>
    public interface IToolbarViewModel
    {
        string Name { get; }

        bool IsVisible { get; }

        IEnumerable<IWidgetView> WidgetViews { get; }
    }
}
