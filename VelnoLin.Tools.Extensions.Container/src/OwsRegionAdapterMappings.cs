using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// <see cref="IOwsRegionAdapterMappings"/>: control type to region adapter.
    /// </summary>
    public class OwsRegionAdapterMappings : IOwsRegionAdapterMappings
    {
        private readonly Dictionary<Type, object> _mappings = new Dictionary<Type, object>();

        public void RegisterMapping(Type controlType, object regionAdapter)
        {
            if (controlType == null)
            {
                throw new ArgumentNullException(nameof(controlType));
            }

            // Registering the same type twice throws, but a base type and a derived type can each
            // have their own adapter.
            if (_mappings.ContainsKey(controlType))
            {
                throw new InvalidOperationException($"A region adapter for {controlType} is already registered.");
            }

            _mappings[controlType] = regionAdapter ?? throw new ArgumentNullException(nameof(regionAdapter));
        }

        public object GetMapping(Type controlType)
        {
            // Walks from the type up its base types, so the adapter of the nearest registered
            // ancestor wins. A null type, or one with no registered ancestor, gives null.
            for (var current = controlType; current != null; current = current.BaseType)
            {
                if (_mappings.TryGetValue(current, out var adapter))
                {
                    return adapter;
                }
            }

            return null;
        }
    }
}
