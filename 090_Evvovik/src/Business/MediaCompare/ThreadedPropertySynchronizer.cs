/*
 * Guards adding and removing synchronized objects on a PropertySynchronizer with one lock, while
 * registering and pausing sync properties are passed straight through. If the inner Remove throws
 * OwsInvalidOperationException, the object goes into a pending-removal list and the call does not
 * fail.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Threading;

namespace Evvovik.Business.MediaCompare
{
    internal class ThreadedPropertySynchronizer<T> where T : class, INotifyPropertyChanged
    {
        #region Fields and Properties

        private readonly PropertySynchronizer<T> _inner;

        private object _lock;
        private List<T> _toRemove;

        #endregion

        #region Constructor

        public ThreadedPropertySynchronizer(PropertySynchronizer<T> inner)
        {
            _lock = new object();
            _toRemove = new List<T>();
            _inner = inner;
        }

        #endregion

        #region Methods

        public void Add(T toSync)
        {
            lock (_lock)
            {
                // A pending removal cancels out this Add. For example, if Remove(a) failed and
                // queued a, then Add(a) only drops a from the list and never calls the inner Add.
                if (_toRemove.Contains(toSync))
                    _toRemove.Remove(toSync);
                else
                {
                    _inner.Add(toSync);
                }
            }
        }

        public void Remove(T toSync)
        {
            lock (_lock)
            {
                try
                {
                    _inner.Remove(toSync);
                }
                catch (OwsInvalidOperationException)
                {
                    // The exception is swallowed, so the caller sees no error, and the entry waits
                    // for a matching Add.
                    _toRemove.Add(toSync);
                }
            }
        }

        /// <summary>
        /// Unlike Add and Remove, this method and PauseSyncProperty run without taking the lock.
        /// </summary>
        public void AddSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda,
            Func<T, T, TProperty, TProperty, TProperty, TProperty> mappingFunction)
        {
            _inner.AddSyncProperty(propertyLambda, mappingFunction);
        }

        public void PauseSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda, bool paused)
        {
            _inner.PauseSyncProperty(propertyLambda, paused);
        }

        #endregion
    }
}
