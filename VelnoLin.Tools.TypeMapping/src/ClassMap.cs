using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// How a <see cref="TypeMapper"/> copies a TSrc onto a TDest: the listed properties, copied by
    /// name, then the actions, in the order they were added. Ctor says how a new TDest is made
    /// when a copy is asked for without a destination.
    /// </summary>
    public class ClassMap<TSrc, TDest>
    {
        private readonly List<Func<TSrc, object>> _getters = new List<Func<TSrc, object>>();
        private readonly List<string> _propertyNames = new List<string>();
        private readonly List<Action<TSrc, TDest>> _actions = new List<Action<TSrc, TDest>>();

        internal Func<TSrc, TDest> Constructor { get; private set; }

        public ClassMap<TSrc, TDest> Prop<TProperty>(Expression<Func<TSrc, TProperty>> property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            string name = PropertyAccess.GetPropertyName(property);
            Func<TSrc, TProperty> getter = property.Compile();
            _propertyNames.Add(name);
            _getters.Add(src => getter(src));
            return this;
        }

        public ClassMap<TSrc, TDest> Action(Action<TSrc, TDest> action)
        {
            _actions.Add(action ?? throw new ArgumentNullException(nameof(action)));
            return this;
        }

        public ClassMap<TSrc, TDest> Ctor(Func<TSrc, TDest> constructor)
        {
            Constructor = constructor ?? throw new ArgumentNullException(nameof(constructor));
            return this;
        }

        /// <summary>
        /// Copies onto dest and returns it; for a value type the returned copy holds the result.
        /// </summary>
        internal TDest Apply(TSrc src, TDest dest)
        {
            object boxed = dest;
            for (int i = 0; i < _propertyNames.Count; i++)
            {
                PropertyAccess.SetIfWritable(boxed, _propertyNames[i], _getters[i](src));
            }

            TDest result = (TDest)boxed;
            foreach (Action<TSrc, TDest> action in _actions)
            {
                action(src, result);
            }

            return result;
        }
    }
}
