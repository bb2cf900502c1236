/*
 * Identifies an interaction context by its name, and treats two contexts as equal when their names
 * match exactly.
 */
namespace Evvovik.Quatato.Visualization
{
    public class InteractionContext : System.IEquatable<InteractionContext>
    {
        private readonly string Name;

        internal InteractionContext(string name)
        {
            Name = name;
        }

        public bool Equals(InteractionContext other)
        {
            return Name == other.Name;
        }
    }
}
