using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    /// <summary>
    /// Describes an object's adjustable parameters for a generic editor (e.g. a view filter's
    /// settings panel): its display name, read when shown so it follows the UI language, and the
    /// runtime parameters it offers, in the order added.
    /// </summary>
    public class MetaType
    {
        private readonly List<IRuntimeParameter> _runtimeParameters = new List<IRuntimeParameter>();

        public MetaType(Func<string> name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public Func<string> Name { get; }

        public void AddRuntimeParameter(IRuntimeParameter runtimeParameter)
        {
            if (runtimeParameter == null)
                throw new ArgumentNullException(nameof(runtimeParameter));

            _runtimeParameters.Add(runtimeParameter);
        }

        /// <summary>
        /// The runtime parameters of kind T, in the order added.
        /// </summary>
        public IEnumerable<T> GetRuntimeParametersOfType<T>() where T : IRuntimeParameter => _runtimeParameters.OfType<T>().ToList();
    }
}
