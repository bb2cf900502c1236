using System;
using System.Collections.Generic;

namespace Evvovik.MediaManagement
{
    /// <summary>
    /// Describes a change of a list: what kind of change it was, the items added and the items removed.
    /// Either list may be null when the action carries no items (for example <see cref="NotifyListChangedAction.Clear"/>).
    /// </summary>
    public class NotifyListChangedEventArgs<T> : EventArgs
    {
        public NotifyListChangedEventArgs(NotifyListChangedAction action, IEnumerable<T> addedItems, IEnumerable<T> removedItems)
        {
            Action = action;
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public NotifyListChangedAction Action { get; }

        public IEnumerable<T> AddedItems { get; }

        public IEnumerable<T> RemovedItems { get; }
    }
}
