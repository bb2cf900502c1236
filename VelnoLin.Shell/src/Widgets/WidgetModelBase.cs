using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Widgets
{
    /// <summary>
    /// Base of the widgets: keeps the id, the category and the context, and tells subclasses when
    /// the context is replaced.
    /// </summary>
    public abstract class WidgetModelBase<TContext> : NotifyPropertyChangedBase, IWidgetModel<TContext>, INotifyPropertyChanged
    {
        private TContext _context;

        // Kept here rather than in the base class so that a clone starts without the original's
        // subscribers.
        private PropertyChangedEventHandler _propertyChanged;

        protected WidgetModelBase(string id, WidgetCategoryModel category)
        {
            Id = id;
            Category = category;
        }

        public new event PropertyChangedEventHandler PropertyChanged
        {
            add => _propertyChanged += value;
            remove => _propertyChanged -= value;
        }

        public string Id { get; }

        public WidgetCategoryModel Category { get; }

        public TContext Context
        {
            get => _context;
            set
            {
                if (EqualityComparer<TContext>.Default.Equals(_context, value))
                {
                    return;
                }

                var oldValue = _context;
                _context = value;
                ContextChanged(oldValue, value);
                RaisePropertyChanged(nameof(Context));
                OnContextReplaced();
            }
        }

        public virtual IEnumerable<Type> AcceptableContextTypes => new[] { typeof(TContext) };

        /// <summary>
        /// A widget is ready for any context that is not null.
        /// </summary>
        public virtual bool IsReadyForContext(TContext context)
        {
            return context != null;
        }

        public virtual void Reset()
        {
            Context = default(TContext);
        }

        /// <summary>
        /// A copy of this widget without context and without subscribers.
        /// </summary>
        public virtual IWidgetModel<TContext> Clone()
        {
            var clone = (WidgetModelBase<TContext>)MemberwiseClone();
            clone._propertyChanged = null;
            clone._context = default(TContext);
            return clone;
        }

        /// <summary>
        /// Called after the context was replaced, before PropertyChanged is raised for it.
        /// </summary>
        protected virtual void ContextChanged(TContext oldValue, TContext newValue)
        {
        }

        protected override void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            _propertyChanged?.Invoke(this, eventArgs);
        }

        private protected virtual void OnContextReplaced()
        {
        }
    }
}
