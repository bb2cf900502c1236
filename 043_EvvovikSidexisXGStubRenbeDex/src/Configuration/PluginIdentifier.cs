/*
 * Pairs a plugin name with its Guid and bases equality and hashing on the Guid alone. This lets
 * set operations such as Except in ExcludedPluginsProvider match plugins whatever name each entry
 * gives.
 */
using System;

namespace Evvovik.SidexisXGStub.RenbeDex.Configuration
{
    public class PluginIdentifier : IEquatable<PluginIdentifier>
    {
        private string _name;
        private Guid _guid;
        
        public PluginIdentifier(string name, Guid guid)
        {
            this.Name = name;
            this.Guid = guid;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public Guid Guid
        {
            get => _guid;
            set => _guid = value;
        }

        /// <summary>
        /// Identifiers with different names but the same Guid are equal; a null argument, or a
        /// non-PluginIdentifier passed to Equals(object), gives false.
        /// </summary>
        public bool Equals(PluginIdentifier other)
        {
            if (other is null) return false;
            return this.Guid == other.Guid;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PluginIdentifier);
        }
        
        public override int GetHashCode()
        {
            return this.Guid.GetHashCode();
        }
    }
}
