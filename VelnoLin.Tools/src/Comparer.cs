using System;
using System.Linq;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Tells whether an object still has the values it had when a snapshot was taken: the values of
    /// the chosen properties are frozen with <see cref="Freeze"/> and later compared with
    /// <see cref="CompareToFrozen"/> (for example to find out whether a record was changed
    /// elsewhere while it was edited).
    /// </summary>
    public class Comparer<T>
    {
        private readonly Func<T, object>[] _properties;
        private object[] _frozenValues;

        /// <param name="properties">The properties compared, each read from the object.</param>
        public Comparer(params Func<T, object>[] properties)
        {
            _properties = properties ?? throw new ArgumentNullException(nameof(properties));
        }

        /// <summary>
        /// Takes the snapshot: keeps the values of the properties of <paramref name="instance"/>.
        /// A later call replaces the snapshot.
        /// </summary>
        public void Freeze(T instance)
        {
            _frozenValues = ReadValues(instance);
        }

        /// <summary>
        /// True if every property of <paramref name="instance"/> equals the frozen value
        /// (<see cref="object.Equals(object, object)"/>); false if any differs.
        /// </summary>
        /// <exception cref="InvalidOperationException">No snapshot was taken.</exception>
        public bool CompareToFrozen(T instance)
        {
            if (_frozenValues == null)
            {
                throw new InvalidOperationException("No values were frozen to compare with.");
            }

            object[] values = ReadValues(instance);
            return values.Select((value, index) => Equals(value, _frozenValues[index])).All(isEqual => isEqual);
        }

        private object[] ReadValues(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            return _properties.Select(property => property(instance)).ToArray();
        }
    }
}
