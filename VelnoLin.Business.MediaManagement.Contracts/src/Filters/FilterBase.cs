using System;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// Base of view filters working on data of type TData: keeps the input and output data and the active state.
    /// </summary>
    public abstract class FilterBase<TData> : IOwsViewFilter where TData : class
    {
        protected static GenericTypeMapper Mapper { get; } = new GenericTypeMapper();

        /// <summary>
        /// The data the filter reads; set through <see cref="SetInput"/>.
        /// </summary>
        protected TData InputModel { get; private set; }

        /// <summary>
        /// The data the filter writes; set through <see cref="SetOutput"/>.
        /// </summary>
        protected TData OutputModel { get; private set; }

        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Set by each filter's constructor (at least its display name).
        /// </summary>
        public MetaType FilterParameters { get; protected set; }

        public void SetInput(object input)
        {
            InputModel = input as TData ?? throw new ArgumentException($"The filter input must be of type {typeof(TData).Name}.", nameof(input));
        }

        public void SetOutput(object output)
        {
            OutputModel = output as TData ?? throw new ArgumentException($"The filter output must be of type {typeof(TData).Name}.", nameof(output));
        }

        public abstract void Apply();

        /// <summary>
        /// Raised when the filter's parameters changed, so that its output is to be computed again.
        /// </summary>
        public event EventHandler ParametersChanged;

        protected void OnParametersChanged() => ParametersChanged?.Invoke(this, EventArgs.Empty);

        public abstract bool IsEqualTo(IOwsViewFilter other);

        /// <summary>
        /// Filters without a custom user interface return null.
        /// </summary>
        public virtual object TryCreateCustomFilterUi() => null;

        /// <summary>
        /// A new filter of the same kind with the same parameters and active state (a member-wise copy; input and output data are not shared).
        /// </summary>
        public virtual IOwsViewFilter Copy()
        {
            var copy = (FilterBase<TData>)MemberwiseClone();
            copy.InputModel = null;
            copy.OutputModel = null;
            copy.ParametersChanged = null;
            return copy;
        }
    }
}
