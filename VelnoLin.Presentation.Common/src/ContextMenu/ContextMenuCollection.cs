using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu
{
    /// <summary>The items of a context menu or of a sub menu.</summary>
    public class ContextMenuCollection : ObservableCollection<ContextMenuItem>
    {
        public ContextMenuCollection()
        {
        }

        public ContextMenuCollection(IEnumerable<ContextMenuItem> items)
            : base(items)
        {
        }
    }
}
