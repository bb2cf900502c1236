using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Base for models and view models that raise <see cref="INotifyPropertyChanged.PropertyChanged"/>.
    /// Setters go through <c>CompareSetRaiseProperty</c>, which stores the value and notifies only
    /// when the value really changes.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler;
                do
                {
                    handler = _propertyChanged;
                }
                while (Interlocked.CompareExchange(ref _propertyChanged, (PropertyChangedEventHandler)Delegate.Combine(handler, value), handler) != handler);
            }
            remove
            {
                PropertyChangedEventHandler handler;
                do
                {
                    handler = _propertyChanged;
                }
                while (Interlocked.CompareExchange(ref _propertyChanged, (PropertyChangedEventHandler)Delegate.Remove(handler, value), handler) != handler);
            }
        }

        /// <summary>
        /// Drops every subscriber, e.g. in a copy made by MemberwiseClone, which would otherwise
        /// notify the original's subscribers.
        /// </summary>
        protected void ClearPropertyChangedSubscribers()
        {
            _propertyChanged = null;
        }

        /// <summary>Raises PropertyChanged for <paramref name="propertyName"/> (the calling member by default; empty means all properties).</summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Raises PropertyChanged for the property the lambda names (<c>() => Name</c>).</summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(PropertyName(propertyExpression)));
        }

        /// <summary>Raises PropertyChanged with the given arguments.</summary>
        protected virtual void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            _propertyChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Stores <paramref name="value"/> in <paramref name="field"/> and raises PropertyChanged for
        /// <paramref name="propertyName"/>, only when the value differs from the field's (default equality).
        /// Returns whether it changed.
        /// </summary>
        protected bool CompareSetRaiseProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return CompareSetRaiseProperty(ref field, value, null, null, propertyName);
        }

        /// <summary>As the named overload; the property is named by a lambda (<c>() => Name</c>).</summary>
        protected bool CompareSetRaiseProperty<T>(ref T field, T value, Expression<Func<T>> propertyExpression)
        {
            return CompareSetRaiseProperty(ref field, value, null, null, PropertyName(propertyExpression));
        }

        /// <summary>As the named overload; <paramref name="afterChange"/> runs after the value is stored, before the notification.</summary>
        protected bool CompareSetRaiseProperty<T>(ref T field, T value, Action afterChange, Expression<Func<T>> propertyExpression)
        {
            return CompareSetRaiseProperty(ref field, value, null, afterChange, PropertyName(propertyExpression));
        }

        /// <summary>As the overload taking the action first; the lambda naming the property comes first here.</summary>
        protected bool CompareSetRaiseProperty<T>(ref T field, T value, Expression<Func<T>> propertyExpression, Action afterChange)
        {
            return CompareSetRaiseProperty(ref field, value, null, afterChange, PropertyName(propertyExpression));
        }

        /// <summary>As the named overload; <paramref name="afterChange"/> runs after the value is stored, before the notification.</summary>
        protected bool CompareSetRaiseProperty<T>(ref T field, T value, Action afterChange, string propertyName)
        {
            return CompareSetRaiseProperty(ref field, value, null, afterChange, propertyName);
        }

        /// <summary>As the named overload with a lambda naming the property.</summary>
        protected bool CompareSetRaiseProperty<T>(ref T field, T value, Action beforeChange, Action afterChange,
            Expression<Func<T>> propertyExpression, Action afterNotify = null, object syncRoot = null)
        {
            return CompareSetRaiseProperty(ref field, value, beforeChange, afterChange, PropertyName(propertyExpression), afterNotify, syncRoot);
        }

        /// <summary>
        /// When <paramref name="value"/> differs from <paramref name="field"/>: runs <paramref name="beforeChange"/>
        /// (field still old), stores the value, runs <paramref name="afterChange"/>, raises PropertyChanged for
        /// <paramref name="propertyName"/> and then runs <paramref name="afterNotify"/>. Any action may be null.
        /// With a <paramref name="syncRoot"/> the compare and store happen under a lock on it; the
        /// callbacks and the notification run outside that lock. Returns whether the value changed.
        /// </summary>
        protected bool CompareSetRaiseProperty<T>(ref T field, T value, Action beforeChange, Action afterChange,
            string propertyName, Action afterNotify = null, object syncRoot = null)
        {
            if (syncRoot == null)
            {
                if (EqualityComparer<T>.Default.Equals(field, value))
                {
                    return false;
                }

                beforeChange?.Invoke();
                field = value;
            }
            else
            {
                lock (syncRoot)
                {
                    if (EqualityComparer<T>.Default.Equals(field, value))
                    {
                        return false;
                    }

                    beforeChange?.Invoke();
                    field = value;
                }
            }

            afterChange?.Invoke();
            RaisePropertyChanged(propertyName);
            afterNotify?.Invoke();
            return true;
        }

        private static string PropertyName(LambdaExpression propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            return ExpressionMemberName.Of(propertyExpression)
                   ?? throw new ArgumentException("The expression does not name a property: " + propertyExpression, nameof(propertyExpression));
        }
    }
}
