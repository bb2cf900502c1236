using System;

namespace VelnoLin.Tools.EventArguments
{
    /// <summary>
    /// Tells that an item became selected or deselected.
    /// </summary>
    /// <typeparam name="T">Type of the item.</typeparam>
    public class OwsItemSelectionChangedArgs<T> : EventArgs
    {
        public OwsItemSelectionChangedArgs(T item, bool isSelected)
        {
            Item = item;
            IsSelected = isSelected;
        }

        /// <summary>
        /// The item whose selection changed.
        /// </summary>
        public T Item { get; }

        /// <summary>
        /// <c>true</c> if the item is now selected, <c>false</c> if it was deselected.
        /// </summary>
        public bool IsSelected { get; }
    }
}
