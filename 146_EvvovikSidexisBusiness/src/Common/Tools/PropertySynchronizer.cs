using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;

namespace Evvovik.Sidexis.Business.Common.Tools
{

    /// <summary>
    /// Class supporting synchronization of the same properties across multiple <see cref="INotifyPropertyChanged"/>
    /// objects.
    /// </summary>
    public class PropertySynchronizer<T> : INotifyPropertyChanged
        where T : class, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// A list containing all objects processed by this class.
        /// </summary>
        private readonly ChangeActionList<T> _syncGroup = new ChangeActionList<T>();

        /// <summary>
        /// Dictionary containing selected properties and their mapping function.
        /// </summary>
        private readonly IDictionary<string, Tuple<PropertyInfo, Func<T, T, Object, Object, Object, Object>>>
            _syncProperties = new Dictionary<string, Tuple<PropertyInfo, Func<T, T, Object, Object, Object, Object>>>();

        /// <summary>
        /// Dictionary containing property values for individual property names.
        /// </summary>
        private readonly IDictionary<string, IDictionary<T, Object>> _propertyValues =
            new Dictionary<string, IDictionary<T, Object>>();

        /// <summary>
        /// The logger of this class.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Temporary collection containing all senders whose changes should not be processed.
        /// </summary>
        private readonly HashSet<T> _ignoredSenders = new HashSet<T>();

        /// <summary>
        /// List of properties that shall not be synchronized.
        /// </summary>
        private readonly List<string> _pausedProperties = new List<string>();

        /// <summary>
        /// The object <see cref="Synchronize"/> is pushing from; its values spread even where they equal the cached ones.
        /// </summary>
        private T _synchronizedSource;

        #endregion

        #region Properties

        /// <summary>
        /// Collection with all objects of type <see cref="T"/> whose properties will be synchronized.
        /// </summary>
        public IEnumerable<T> SyncGroup
        {
            get
            {
                return _syncGroup;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Takes the logger service the callers hand in; the class logs under its own type.
        /// </summary>
        public PropertySynchronizer(ILoggerService loggerService)
        {
            _logger = loggerService?.GetLogger(GetType());
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Synchronizes all properties to all other objects of this <see cref="PropertySynchronizer{T}"/> instance.
        /// </summary>
        /// <param name="source">The object whose property values will be used.</param>
        public void Synchronize(T source)
        {
            // Raises a change for every registered property on the source. Its values spread to the
            // group even where they equal the cached ones for that source.
            _synchronizedSource = source;
            try
            {
                _syncProperties.ForEach(i => OnFramePropertyChanged(source, new PropertyChangedEventArgs(i.Value.Item1.Name)));
            }
            finally
            {
                _synchronizedSource = null;
            }
        }

        /// <summary>
        /// Default mapping function that simply sets the values as they are given.
        /// </summary>
        public static TProperty DefaultMappingFunction<TProperty>(T src, T dst, TProperty oldSrcValue,
            TProperty newSrcValue, TProperty oldDestValue)
        {
            return newSrcValue;
        }

        /// <summary>
        /// Adds a property that needs to be observed and synchronized.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        public void AddSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda,
            Func<T, T, TProperty, TProperty, TProperty, TProperty> mappingFunction)
        {
            PropertyInfo prop = GetPropertyInfo(propertyLambda);
            // Wraps the typed mapping so it can be stored in a dictionary shared by all property
            // types. The casts run on every sync and throw if a stored value is not a TProperty.
            Func<T, T, Object, Object, Object, Object> mapping = (src, dst, o, o1, arg3) => mappingFunction(src, dst, (TProperty)o, (TProperty)o1, (TProperty)arg3);

            // Registering a name again replaces its mapping and rebuilds its cache from the
            // current group values.
            _syncProperties[prop.Name] = Tuple.Create(prop, mapping);
            _propertyValues[prop.Name] = new Dictionary<T, object>();

            foreach (T item in _syncGroup)
            {
                _propertyValues[prop.Name][item] = prop.GetValue(item, null);
            }
        }

        /// <summary>
        /// Adds a property that needs to be observed and synchronized.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        public void AddSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda)
        {
            AddSyncProperty(propertyLambda, DefaultMappingFunction);
        }

        /// <summary>
        /// Removes a property that needs to be observed and synchronized.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        public void RemoveSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda)
        {
            PropertyInfo prop = GetPropertyInfo(propertyLambda);

            _syncProperties.Remove(prop.Name);
            _propertyValues.Remove(prop.Name);
        }

        /// <summary>
        /// Temporarily pauses or continues the sync process for the given property.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        /// <param name="paused">If <b>true</b>, the property synchronization is paused; otherwise it is continued.</param>
        public void PauseSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda, Boolean paused)
        {
            PropertyInfo prop = GetPropertyInfo(propertyLambda);

            if (paused)
            {
                // A list, not a set, so pausing the same property twice adds it twice. A single
                // call with paused set to false then removes only one entry, and the property
                // stays paused.
                _pausedProperties.Add(prop.Name);
            }
            else
            {
                _pausedProperties.Remove(prop.Name);

                // Restore current state in cache since properties changed while being paused will not be set upon stopping the pause!
                foreach (T item in _syncGroup.ToList())
                {
                    // If the property was never added, or was removed, this indexer throws.
                    // Calling it with paused set to false is only valid for registered properties.
                    _propertyValues[prop.Name][item] = prop.GetValue(item, null);
                }
            }
        }

        /// <summary>
        /// Adds an object that shall be synchronized using this <see cref="PropertySynchronizer{T}"/> instance.
        /// </summary>
        /// <param name="toSync">To sync.</param>
        /// <exception cref="OwsInvalidOperationException">ObjectIsAlreadyContainedInSyncList_Exception + toSync.ToString()</exception>
        public void Add(T toSync)
        {
            // A null object is silently ignored, but adding the same object twice throws.
            if (toSync == null)
            {
                return;
            }
            if (_syncGroup.Contains(toSync))
            {
                throw new OwsInvalidOperationException("Already contained in sync list: " + toSync);
            }

            // The handler is attached through a weak wrapper, so a subscribed object does not keep
            // this synchronizer alive. The unsubscribe callback detaches the wrapper once its
            // target is gone.
            toSync.PropertyChanged += new PropertyChangedEventHandler(OwsWeakEventHandler<PropertySynchronizer<T>, PropertyChangedEventArgs>.Create(
                new EventHandler<PropertyChangedEventArgs>(OnFramePropertyChanged),
                weakEventHandler => toSync.PropertyChanged -= new PropertyChangedEventHandler(weakEventHandler.Handler)).Handler);
            _syncGroup.Add(toSync);

            foreach (KeyValuePair<string, Tuple<PropertyInfo, Func<T, T, Object, Object, Object, Object>>> property in _syncProperties)
            {
                // Seeds the cache with the object's current values so its first change has an old
                // value to pass to the mapping.
                _propertyValues[property.Key][toSync] = property.Value.Item1.GetValue(toSync, null);
            }
        }

        /// <summary>
        /// Removes an object from selective host group.
        /// </summary>
        /// <param name="toSync">To sync.</param>
        /// <exception cref="OwsInvalidOperationException">ObjectIsNotContainedInSyncList_Exception + toSync.ToString()</exception>
        public void Remove(T toSync)
        {
            if (!_syncGroup.Contains(toSync))
            {
                throw new OwsInvalidOperationException("Not contained in sync list: " + toSync);
            }

            // Detaches by building a new weak wrapper around the same handler.
            toSync.PropertyChanged -= new PropertyChangedEventHandler(OwsWeakEventHandler<PropertySynchronizer<T>, PropertyChangedEventArgs>.Create(
                new EventHandler<PropertyChangedEventArgs>(OnFramePropertyChanged)).Handler);
            _syncGroup.Remove(toSync);

            foreach (KeyValuePair<string, Tuple<PropertyInfo, Func<T, T, Object, Object, Object, Object>>> property in _syncProperties)
            {
                // Drops the object from every property cache, so a late event from it can no
                // longer be looked up.
                _propertyValues[property.Key].Remove(toSync);
            }
        }

        /// <summary>
        /// Empties the sync list.
        /// </summary>
        public void Clear()
        {
            // A copy of the group is taken first, because Remove changes the underlying collection
            // while the loop runs.
            foreach (T item in SyncGroup.ToList())
            {
                this.Remove(item);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets the prop info for the given property lambda
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        /// <returns></returns>
        private static PropertyInfo GetPropertyInfo<TSource, TProperty>(Expression<Func<TSource, TProperty>> propertyLambda)
        {
            if (propertyLambda == null)
            {
                throw new OwsInvalidArgumentException("Property Lambda expression is null.");
            }

            // Only a direct member access such as x => x.Prop is accepted. A body with a
            // conversion or a method call is rejected here.
            MemberExpression member = propertyLambda.Body as MemberExpression;
            if (member == null)
            {
                throw new OwsInvalidArgumentException(String.Format("Expression '{0}' refers to a method, not a property.", propertyLambda));
            }

            PropertyInfo propInfo = member.Member as PropertyInfo;
            if (propInfo == null)
            {
                throw new OwsInvalidArgumentException(String.Format("Expression '{0}' refers to a field, not a property.", propertyLambda));
            }

            return propInfo;
        }

        /// <summary>
        /// Called upon property change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from senders that are not a T, or from peers this handler is currently
            // writing to, are dropped.
            T changedFrame = sender as T;
            if (changedFrame == null || _ignoredSenders.Contains(changedFrame))
            {
                return;
            }

            Tuple<PropertyInfo, Func<T, T, Object, Object, Object, Object>> prop;
            // Only registered, non-paused property names are handled. Changes to anything else are
            // ignored, and nothing is replayed when a pause ends.
            if (!_syncProperties.TryGetValue(e.PropertyName, out prop) || _pausedProperties.Contains(e.PropertyName))
            {
                return;
            }

            PropertyInfo info = prop.Item1;
            // Assumes the sender is in the group and the property was registered after the cache
            // was built. A sender with no cached entry throws KeyNotFoundException here.
            Object oldValue = _propertyValues[info.Name][changedFrame];
            Object newValue = info.GetValue(sender, null);

            // Reference comparison on boxed objects: a value-type property boxes to a new object
            // on every read, so this check only filters out repeats for reference types, or when
            // the cached and current reads return the same instance. Synchronize skips it.
            if (newValue == oldValue && changedFrame != _synchronizedSource)
            {
                return;
            }

            _propertyValues[info.Name][changedFrame] = newValue;

            // Every other member is put into the ignored set before any setter runs. Setting a
            // value on a peer raises its own PropertyChanged, and without this the handler would
            // call itself again and write the change back around the group.
            IList<T> affectedGroup = _syncGroup.Where(x => x != sender).ToList();
            _ignoredSenders.AddRange(affectedGroup);

            try
            {
                foreach (T frame in affectedGroup)
                {
                    // The property is looked up again on each peer's runtime type, matched by name
                    // and declared type. A peer whose type has no such property is skipped rather
                    // than failing.
                    PropertyInfo prop2 = frame.GetType().GetProperty(info.Name, info.PropertyType);
                    if (prop2 == null)
                    {
                        continue;
                    }

                    Object oldFrm2Value = prop2.GetValue(frame, null);
                    Object mappedValue = prop.Item2(changedFrame, frame, oldValue, newValue, oldFrm2Value);
                    // Reference comparison again. When the mapping hands back the peer's current
                    // instance, the setter is not called and the cache for that peer keeps its
                    // earlier value.
                    if (mappedValue == oldFrm2Value)
                    {
                        continue;
                    }

                    prop2.SetValue(frame, mappedValue, null);
                    // The cache is filled by reading the value back instead of storing
                    // mappedValue, so a setter that coerces or rejects the value leaves the cache
                    // matching the object's real state.
                    _propertyValues[info.Name][frame] = prop2.GetValue(frame, null);
                }
            }
            finally
            {
                // The ignored set is emptied even when a mapping function or setter throws.
                // Otherwise the peers would stay muted for all later changes.
                _ignoredSenders.Clear();
            }
        }

        #endregion

        #region implementation of INotifyPropertyChanged interface

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies this object that a group property has changed
        /// </summary>
        private void NotifyGroupChanged()
        {
            PropertyChanged.RaisePropertyChanged(() => SyncGroup);
        }

        #endregion
    }
}
