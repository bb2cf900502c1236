using System;

namespace VelnoLin.Fundamentals.Contracts
{
    /// <summary>
    ///     Identifies something that would 100% cause an error. For example if a required hardware feature isn't present.
    /// </summary>
    [Serializable]
    public class Impediment : IEquatable<Impediment>
    {
        /// <param name="identifier">Basically a human-readable error message.</param>
        public Impediment(string identifier)
        {
            Identifier = identifier;
        }

        /// <summary>
        ///     Basically this is a human-readable error message for why this might prevent something from working.
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        ///     Whether or not another <see cref="Impediment" /> is equal to this one.
        /// </summary>
        public bool Equals(Impediment other)
        {
            // Equality is an ordinal string match on Identifier alone, with no type check, so a
            // derived instance with the same text counts as equal.
            return other != null && Identifier == other.Identifier;
        }

        /// <summary>
        ///     Whether or not an object is an <see cref="Impediment" /> and is equal to this one.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Non-Impediment objects become null here and so compare unequal.
            return Equals(obj as Impediment);
        }

        /// <summary>
        ///     Returns <see cref="Identifier" />'s hashcode.
        /// </summary>
        public override int GetHashCode()
        {
            // This must stay in step with Equals so that equal identifiers hash alike and sets
            // drop duplicates.
            return Identifier.GetHashCode();
        }
    }
}
