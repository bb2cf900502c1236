using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace VelnoLin.Tools.Data
{
    /// <summary>
    /// An observable collection that may be changed from any thread: its change notifications are
    /// raised on the user interface dispatcher (at once when called there or when there is no
    /// application), so views bound to it are only touched from their own thread.
    /// </summary>
    public class ThreadDecoupledObservableCollection<T> : ObservableCollection<T>
    {
        private readonly Dispatcher _dispatcher;
        private bool _suppressNotifications;

        public ThreadDecoupledObservableCollection()
        {
            _dispatcher = Application.Current?.Dispatcher;
        }

        public ThreadDecoupledObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
            _dispatcher = Application.Current?.Dispatcher;
        }

        /// <summary>
        /// Adds all items and raises one reset notification.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            if (range == null)
                throw new ArgumentNullException(nameof(range));

            var items = range.ToList();
            if (items.Count == 0)
                return;

            _suppressNotifications = true;
            try
            {
                foreach (var item in items)
                    Items.Add(item);
            }
            finally
            {
                _suppressNotifications = false;
            }

            RaiseReset();
        }

        /// <summary>
        /// Sorts the items in place by <paramref name="comparison"/> and raises one reset
        /// notification.
        /// </summary>
        public void Sort(Comparison<T> comparison)
        {
            if (comparison == null)
                throw new ArgumentNullException(nameof(comparison));

            var sorted = Items.ToList();
            sorted.Sort(comparison);

            Items.Clear();
            foreach (var item in sorted)
                Items.Add(item);

            RaiseReset();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_suppressNotifications)
                return;

            InvokeOnDispatcher(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_suppressNotifications)
                return;

            InvokeOnDispatcher(() => base.OnPropertyChanged(e));
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void InvokeOnDispatcher(Action action)
        {
            if (_dispatcher == null || _dispatcher.CheckAccess())
                action();
            else
                _dispatcher.Invoke(action);
        }
    }
}
