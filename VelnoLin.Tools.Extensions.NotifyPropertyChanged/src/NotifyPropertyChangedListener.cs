using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged
{
    /// <summary>
    /// <see cref="INotifyPropertyChangedListener"/>; the attachments hold their sources until detached.
    /// </summary>
    public class NotifyPropertyChangedListener : INotifyPropertyChangedListener
    {
        private readonly List<PathSubscription> _subscriptions = new List<PathSubscription>();

        public INotifyPropertyChangedListener Attach<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, Action callback)
        {
            AddSubscription(source, property, callback);
            return this;
        }

        public INotifyPropertyChangedListener Attach<TProperty>(object source, Expression<Func<TProperty>> property, Action callback)
        {
            AddSubscription(source, property, callback);
            return this;
        }

        public void Detach(object source)
        {
            List<PathSubscription> removed;
            // Disposal happens after the lock is released, so teardown code never runs while the
            // list is locked.
            lock (_subscriptions)
            {
                // Matching is by reference, so a source with a custom Equals detaches only its own
                // attachments, and all of them.
                removed = _subscriptions.Where(s => ReferenceEquals(s.Source, source)).ToList();
                _subscriptions.RemoveAll(removed.Contains);
            }

            removed.ForEach(s => s.Dispose());
        }

        public void Detach()
        {
            DetachAll();
        }

        public void DetachAll()
        {
            List<PathSubscription> removed;
            lock (_subscriptions)
            {
                // The list is copied and cleared under the lock, so an attachment added meanwhile
                // is either disposed here or kept, never both.
                removed = _subscriptions.ToList();
                _subscriptions.Clear();
            }

            removed.ForEach(s => s.Dispose());
        }

        public void Dispose()
        {
            DetachAll();
        }

        protected void AddSubscription(object source, LambdaExpression property, Action callback)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            // The subscription holds source and callback strongly; they stay alive until Detach,
            // DetachAll or Dispose.
            var subscription = new PathSubscription(source, PropertyPath.FromExpression(property.Body, source), callback);
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
        }
    }

    /// <summary>
    /// <see cref="INotifyPropertyChangedTalkThroughListener"/>: a listener that also passes source property changes
    /// through as property changes of a target.
    /// </summary>
    public class NotifyPropertyChangedTalkThroughListener : NotifyPropertyChangedListener, INotifyPropertyChangedTalkThroughListener
    {
        private static readonly string[] RaiseMethodNames = { "RaisePropertyChanged", "OnPropertyChanged", "NotifyPropertyChanged" };

        /// <summary>
        /// The hiding Attach returns the talk-through type so chained calls keep access to
        /// AttachPassThrough. The explicit interface members below route base-interface calls here.
        /// </summary>
        public new INotifyPropertyChangedTalkThroughListener Attach<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, Action callback)
        {
            AddSubscription(source, property, callback);
            return this;
        }

        public new INotifyPropertyChangedTalkThroughListener Attach<TProperty>(object source, Expression<Func<TProperty>> property, Action callback)
        {
            AddSubscription(source, property, callback);
            return this;
        }

        public INotifyPropertyChangedTalkThroughListener AttachPassThrough<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, object target)
        {
            // The target property gets the last name in the source path: s => s.A.B raises "B" on
            // the target.
            return PassThrough(source, property, target, PropertyPath.LastName(property));
        }

        public INotifyPropertyChangedTalkThroughListener AttachPassThrough<TSource, TProperty, TTarget, TTargetProperty>(TSource source, Expression<Func<TSource, TProperty>> property, TTarget target, Expression<Func<TTarget, TTargetProperty>> targetProperty)
        {
            return PassThrough(source, property, target, PropertyPath.LastName(targetProperty));
        }

        INotifyPropertyChangedListener INotifyPropertyChangedListener.Attach<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, Action callback) => Attach(source, property, callback);

        INotifyPropertyChangedListener INotifyPropertyChangedListener.Attach<TProperty>(object source, Expression<Func<TProperty>> property, Action callback) => Attach(source, property, callback);

        INotifyPropertyChangedTalkThroughListenerAttachOnly INotifyPropertyChangedTalkThroughListenerAttachOnly.Attach<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, Action callback) => Attach(source, property, callback);

        INotifyPropertyChangedTalkThroughListenerAttachOnly INotifyPropertyChangedTalkThroughListenerAttachOnly.Attach<TProperty>(object source, Expression<Func<TProperty>> property, Action callback) => Attach(source, property, callback);

        INotifyPropertyChangedTalkThroughListenerAttachOnly INotifyPropertyChangedTalkThroughListenerAttachOnly.AttachPassThrough<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, object target) => AttachPassThrough(source, property, target);

        INotifyPropertyChangedTalkThroughListenerAttachOnly INotifyPropertyChangedTalkThroughListenerAttachOnly.AttachPassThrough<TSource, TProperty, TTarget, TTargetProperty>(TSource source, Expression<Func<TSource, TProperty>> property, TTarget target, Expression<Func<TTarget, TTargetProperty>> targetProperty) => AttachPassThrough(source, property, target, targetProperty);

        private INotifyPropertyChangedTalkThroughListener PassThrough(object source, LambdaExpression property, object target, string targetPropertyName)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // The raise method is looked up once when attaching, so a target without one fails
            // here rather than on the first change.
            var raise = FindRaiseMethod(target.GetType());
            // The closure holds the target for as long as the subscription lives.
            AddSubscription(source, property, () => raise.Invoke(target, new object[] { targetPropertyName }));
            return this;
        }

        private static MethodInfo FindRaiseMethod(Type type)
        {
            // DeclaredOnly on each type while walking up the hierarchy also finds private methods
            // of base classes, which GetMethod with NonPublic alone does not return. A method on a
            // more derived type wins, and within one type the names are tried in array order.
            for (var current = type; current != null; current = current.BaseType)
            {
                foreach (var name in RaiseMethodNames)
                {
                    // Only a one-parameter string overload matches; a method that also takes an
                    // optional argument is not found.
                    var method = current.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, new[] { typeof(string) }, null);
                    if (method != null)
                    {
                        return method;
                    }
                }
            }

            throw new ArgumentException($"{type} has no RaisePropertyChanged(string) or OnPropertyChanged(string) method to pass property changes through.");
        }
    }
}
