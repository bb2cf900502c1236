using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu
{
    /// <summary>Where an item stands in a context menu.</summary>
    public enum ContextMenuPosition
    {
        Top,
        Bottom
    }

    /// <summary>
    /// The context menu of a view: <see cref="Children"/> holds the middle part that callers fill
    /// freely; items set with <see cref="SetContextMenuItem"/> stand before (Top) or after
    /// (Bottom) it. <see cref="Items"/> is the whole menu in order.
    /// </summary>
    public class ContextMenuConfig
    {
        private readonly List<ContextMenuItem> _top = new List<ContextMenuItem>();
        private readonly List<ContextMenuItem> _bottom = new List<ContextMenuItem>();

        public ContextMenuCollection Children { get; } = new ContextMenuCollection();

        /// <summary>
        /// Adds <paramref name="item"/> at <paramref name="position"/>. An item of the same name
        /// already there is replaced, so setting the same named item twice keeps one.
        /// </summary>
        public void SetContextMenuItem(ContextMenuPosition position, ContextMenuItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            var items = position == ContextMenuPosition.Top ? _top : _bottom;
            var index = item.Name == null ? -1 : items.FindIndex(existing => existing.Name == item.Name);
            if (index >= 0)
            {
                items[index] = item;
            }
            else
            {
                items.Add(item);
            }

            ItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised when items were set at a position.</summary>
        public event EventHandler ItemsChanged;

        public IReadOnlyList<ContextMenuItem> Items => _top.Concat(Children).Concat(_bottom).ToList();
    }
}
