using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Orders the widget views of a toolbar.
    /// </summary>
    public interface IWidgetOrderRule
    {
        IOrderedEnumerable<IWidgetView> OrderWidgets(IEnumerable<IWidgetView> widgets);
    }
}
