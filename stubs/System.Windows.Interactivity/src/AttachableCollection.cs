// Stands in for AttachableCollection<T>, BehaviorCollection, TriggerCollection and
// TriggerActionCollection of the Blend SDK's System.Windows.Interactivity: collections that attach
// their items to the collection's element as items come and go.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> _snapshot = new List<T>();
        private DependencyObject _associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject
        {
            get
            {
                ReadPreamble();
                return _associatedObject;
            }
        }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        protected abstract void OnAttached();

        protected abstract void OnDetaching();

        internal abstract void ItemAdded(T item);

        internal abstract void ItemRemoved(T item);

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject)
            {
                return;
            }

            if (_associatedObject != null)
            {
                throw new InvalidOperationException("The collection is already attached to another element.");
            }

            WritePreamble();
            _associatedObject = dependencyObject;
            WritePostscript();
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            WritePreamble();
            _associatedObject = null;
            WritePostscript();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (T item in e.NewItems)
                    {
                        Added(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (T item in e.OldItems)
                    {
                        Removed(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (T item in e.OldItems)
                    {
                        Removed(item);
                    }
                    foreach (T item in e.NewItems)
                    {
                        Added(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A cleared collection gives no old items, so the snapshot says what to detach.
                    foreach (var item in _snapshot.ToArray())
                    {
                        Removed(item);
                    }
                    foreach (var item in this)
                    {
                        Added(item);
                    }
                    break;
            }
        }

        private void Added(T item)
        {
            if (_snapshot.Contains(item))
            {
                throw new InvalidOperationException("The same item cannot be added to the collection twice.");
            }

            ItemAdded(item);
            _snapshot.Add(item);
        }

        private void Removed(T item)
        {
            ItemRemoved(item);
            _snapshot.Remove(item);
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection()
        {
        }

        protected override void OnAttached()
        {
            foreach (var behavior in this)
            {
                behavior.Attach(AssociatedObject);
            }
        }

        protected override void OnDetaching()
        {
            foreach (var behavior in this)
            {
                behavior.Detach();
            }
        }

        internal override void ItemAdded(Behavior item)
        {
            if (AssociatedObject != null)
            {
                item.Attach(AssociatedObject);
            }
        }

        internal override void ItemRemoved(Behavior item)
        {
            if (((IAttachedObject)item).AssociatedObject != null)
            {
                item.Detach();
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }

        protected override void OnAttached()
        {
            foreach (var trigger in this)
            {
                trigger.Attach(AssociatedObject);
            }
        }

        protected override void OnDetaching()
        {
            foreach (var trigger in this)
            {
                trigger.Detach();
            }
        }

        internal override void ItemAdded(TriggerBase item)
        {
            if (AssociatedObject != null)
            {
                item.Attach(AssociatedObject);
            }
        }

        internal override void ItemRemoved(TriggerBase item)
        {
            if (((IAttachedObject)item).AssociatedObject != null)
            {
                item.Detach();
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }

        protected override void OnAttached()
        {
            foreach (var action in this)
            {
                action.Attach(AssociatedObject);
            }
        }

        protected override void OnDetaching()
        {
            foreach (var action in this)
            {
                action.Detach();
            }
        }

        internal override void ItemAdded(TriggerAction item)
        {
            if (AssociatedObject != null)
            {
                item.Attach(AssociatedObject);
            }
        }

        internal override void ItemRemoved(TriggerAction item)
        {
            if (((IAttachedObject)item).AssociatedObject != null)
            {
                item.Detach();
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }
}
