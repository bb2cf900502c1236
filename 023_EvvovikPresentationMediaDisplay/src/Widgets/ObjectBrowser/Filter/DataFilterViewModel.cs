/*
 * Wraps a data filter for display: its name, its parameter metadata and two buttons, whose
 * visibility and commands are all fixed once in the constructor.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public class DataFilterViewModel : ViewModelBase
    {
        public DataFilterViewModel(IOwsDtoFilter dataFilter)
        {
            // The name delegate is invoked once here, so the stored Name is a snapshot.
            Name = dataFilter.FilterParameters.Name();
            MetaType = dataFilter.FilterParameters;
            ConfigureExternallyVisibility = dataFilter.CanConfigureExternally ? Visibility.Visible : Visibility.Collapsed;
            // Apply is shown only when some runtime parameter is settable; with none, or only
            // read-only ones, it is collapsed.
            ApplyVisibility = dataFilter.FilterParameters.GetRuntimeParametersOfType<IRuntimeParameter>().Any(runtimeParameter => runtimeParameter.CanSet) ? Visibility.Visible : Visibility.Collapsed;
            
            // Both commands call the wrapped filter when executed and ignore the command
            // parameter.
            ConfigureExternallyCommand = new OwsUICommand(o => dataFilter.ConfigureExternally());
            ApplyCommand = new OwsUICommand(o => dataFilter.Apply());
        }

        public Visibility ConfigureExternallyVisibility { get; private set; }

        public IOwsUICommand ConfigureExternallyCommand { get; private set; }

        public Visibility ApplyVisibility { get; private set; }

        public IOwsUICommand ApplyCommand { get; private set; }

        public string Name { get; private set; }

        public MetaType MetaType { get; private set; }
    }
}
