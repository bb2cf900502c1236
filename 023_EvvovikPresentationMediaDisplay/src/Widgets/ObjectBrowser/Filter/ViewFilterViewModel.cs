using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;
using System.Linq;
using System;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    ///     Wraps an IFilterChainElement.
    /// </summary>
    public class ViewFilterViewModel : ViewModelBase
    {
        internal ViewFilterViewModel(IFilterChainElement filter, Action remove)
        {
            Filter = filter;

            RemoveCommand = new OwsUICommand(o => remove());
            // The custom view is created once here and kept for the life of the view model.
            CustomFilterView = filter.Filter.TryCreateCustomFilterUi();
            // True when a custom view exists or the filter has at least one runtime parameter of
            // any kind, settable or not.
            HasFilterParametersOrCustomView = CustomFilterView != null || filter.Filter.FilterParameters.GetRuntimeParametersOfType<IRuntimeParameter>().Any();
        }

        public IFilterChainElement Filter { get; }

        ///
        /// <summary>
        ///     The single (ui) command to provide to views.
        /// </summary>
        ///
        public IOwsUICommand RemoveCommand { get; private set; }

        ///
        /// <summary>
        ///     Name of the wrapped filter.
        /// </summary>
        ///
         public string FilterName {
            // Read on every access, so a renamed filter shows its current name without a change
            // notification.
            get { return Filter.Filter.FilterParameters.Name.Invoke(); }
        }

        /// <summary>
        ///     Obtains (custom) view by these means from filter.
        /// </summary>
        public object CustomFilterView { get; }

        /// <summary>
        ///     Active state on/off.
        /// </summary>
        public bool IsActive
        {
            get { return Filter.IsActive; }
            // Writes straight through to the chain element; no property change is raised here.
            set { Filter.IsActive = value; }
        }
        /// <summary>
        ///     Whether the filter has a custom filter view or any IRuntimeParameters.
        /// </summary>
        public bool HasFilterParametersOrCustomView { get; }
    }
}
