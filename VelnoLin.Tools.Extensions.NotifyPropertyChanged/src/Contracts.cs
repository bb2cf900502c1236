using System;
using System.Linq.Expressions;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts
{
    /// <summary>
    /// Calls back when a property (or a property path such as <c>m =&gt; m.Model.Height</c>) of an
    /// <see cref="System.ComponentModel.INotifyPropertyChanged"/> source changes. A change of any object along the
    /// path re-attaches to the new object and calls back.
    /// </summary>
    public interface INotifyPropertyChangedListener : IDisposable
    {
        INotifyPropertyChangedListener Attach<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, Action callback);

        /// <summary>
        /// Attaches to a path written as a closure, e.g. <c>() =&gt; source.Model.Height</c>; the part of the path that
        /// yields <paramref name="source"/> is the start.
        /// </summary>
        INotifyPropertyChangedListener Attach<TProperty>(object source, Expression<Func<TProperty>> property, Action callback);

        /// <summary>Ends every attachment to <paramref name="source"/>.</summary>
        void Detach(object source);

        /// <summary>Ends every attachment.</summary>
        void Detach();

        /// <summary>Ends every attachment.</summary>
        void DetachAll();
    }

    /// <summary>
    /// The attaching part of <see cref="INotifyPropertyChangedTalkThroughListener"/>, for code that may attach but not detach.
    /// </summary>
    public interface INotifyPropertyChangedTalkThroughListenerAttachOnly
    {
        INotifyPropertyChangedTalkThroughListenerAttachOnly Attach<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, Action callback);

        INotifyPropertyChangedTalkThroughListenerAttachOnly Attach<TProperty>(object source, Expression<Func<TProperty>> property, Action callback);

        /// <summary>
        /// When the source property changes, <paramref name="target"/> raises PropertyChanged for the property of the same name.
        /// </summary>
        INotifyPropertyChangedTalkThroughListenerAttachOnly AttachPassThrough<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, object target);

        /// <summary>
        /// When the source property changes, <paramref name="target"/> raises PropertyChanged for <paramref name="targetProperty"/>.
        /// </summary>
        INotifyPropertyChangedTalkThroughListenerAttachOnly AttachPassThrough<TSource, TProperty, TTarget, TTargetProperty>(TSource source, Expression<Func<TSource, TProperty>> property, TTarget target, Expression<Func<TTarget, TTargetProperty>> targetProperty);
    }

    /// <summary>
    /// A listener that can also pass a source's property changes through as property changes of a target (the target
    /// must have a RaisePropertyChanged(string) or OnPropertyChanged(string) method).
    /// </summary>
    public interface INotifyPropertyChangedTalkThroughListener : INotifyPropertyChangedListener, INotifyPropertyChangedTalkThroughListenerAttachOnly
    {
        new INotifyPropertyChangedTalkThroughListener Attach<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, Action callback);

        new INotifyPropertyChangedTalkThroughListener Attach<TProperty>(object source, Expression<Func<TProperty>> property, Action callback);

        new INotifyPropertyChangedTalkThroughListener AttachPassThrough<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> property, object target);

        new INotifyPropertyChangedTalkThroughListener AttachPassThrough<TSource, TProperty, TTarget, TTargetProperty>(TSource source, Expression<Func<TSource, TProperty>> property, TTarget target, Expression<Func<TTarget, TTargetProperty>> targetProperty);
    }
}
