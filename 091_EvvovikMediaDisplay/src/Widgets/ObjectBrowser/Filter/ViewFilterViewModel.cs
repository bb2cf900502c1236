/*
 * Wraps one filter chain element for display. It exposes the element, its name and active flag, a
 * remove command and an optional custom view. At construction it also works out whether the entry
 * has any parameter or custom UI to show.
 */
using System;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Commands;
using System.Linq;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public class ViewFilterViewModel : ViewModelBase
    {
        private readonly IFilterChainElement _filter;
        private IOwsUICommand _removeCommand;

        internal ViewFilterViewModel(IFilterChainElement filter, Action remove)
        {
            this._filter = filter;
            // The command ignores its parameter and calls the remove callback, so the caller
            // decides how removal happens.
            this.RemoveCommand = new OwsUICommand(o => remove());

            // The element's Filter must implement IOwsViewFilter, or this cast throws during
            // construction.
            this.CustomFilterView = ((IOwsViewFilter) filter.Filter).TryCreateCustomFilterUi();
            // A custom view takes precedence. Without one, the flag is true only if the
            // parameters, cast to MetaType, contain at least one runtime parameter.
            if (null != CustomFilterView)
                this.HasFilterParametersOrCustomView = true;
            else
                this.HasFilterParametersOrCustomView =
                    ((MetaType) filter.Filter.FilterParameters)
                    .GetRuntimeParametersOfType<IRuntimeParameter>().Any();
        }

        public IFilterChainElement Filter
        {
            get { return _filter;}
        }

        public IOwsUICommand RemoveCommand
        {
            get => _removeCommand;
            private set => _removeCommand = value;
        }

        public string FilterName
        {
            get { return Filter.Filter.FilterParameters.Name(); }
        }

        /// <summary>
        /// Set once in the constructor and never refreshed.
        /// </summary>
        public object CustomFilterView { get; }

        public bool IsActive
        {
            // Reads and writes go straight to the chain element, and the view model keeps no copy.
            get => Filter.IsActive;
            set => Filter.IsActive = value;
        }

        public bool HasFilterParametersOrCustomView { get; }
    }
}
