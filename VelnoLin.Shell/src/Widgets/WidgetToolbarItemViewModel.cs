using System.Collections;
using System.ComponentModel;
using System.Windows.Data;
using VelnoLin.Presentation.Common;

namespace VelnoLin.Shell.Widgets
{
    /// <summary>
    /// View model of a toolbar's items: a view over them, grouped by the property named, so the
    /// toolbar can show its groups one after another with separators between them.
    /// </summary>
    public class WidgetToolbarItemViewModel : ViewModelBase
    {
        public WidgetToolbarItemViewModel(IList toolbarItems, string groupPropertyName)
        {
            var view = new ListCollectionView(toolbarItems ?? new ArrayList());
            if (!string.IsNullOrEmpty(groupPropertyName))
            {
                view.GroupDescriptions.Add(new PropertyGroupDescription(groupPropertyName));
            }

            ToolbarItemsView = view;
        }

        /// <summary>The toolbar's items, in their groups.</summary>
        public ICollectionView ToolbarItemsView { get; }
    }
}
