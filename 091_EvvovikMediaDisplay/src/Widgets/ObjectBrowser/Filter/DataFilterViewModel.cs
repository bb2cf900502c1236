using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Wraps one data filter for the panel; every value is read once in the constructor, so later
    /// changes to the filter are not reflected here.
    /// </summary>
    public class DataFilterViewModel : ViewModelBase
    {
        #region fields

        // Use visibility to wrap the command for better data binding of the visibility
        private Visibility m_ConfigureExternallyVisibility;
        private IOwsUICommand m_ConfigureExternallyCommand;

        // Use visibility to wrap the command for better data binding of the visibility
        private Visibility m_ApplyCommandVisibility;
        private IOwsUICommand m_ApplyCommand;
        private string m_Name;
        private MetaType m_MetaType;

        #endregion fields

        #region construction

        /// <summary>
        /// Ctor. 
        /// </summary>
        /// <param name="dataFilter"></param>
        public DataFilterViewModel(IOwsDtoFilter dataFilter)
        {
            // The commands capture the filter itself, so each click calls into the current filter
            // object rather than a copy of its state.
            ConfigureExternallyCommand = new OwsUICommand(o => dataFilter.ConfigureExternally());
            ApplyCommand = new OwsUICommand(o => dataFilter.Apply());
            // Name is taken from the filter parameters, the same object exposed as MetaType below.
            Name = dataFilter.FilterParameters.Name();
            MetaType = dataFilter.FilterParameters;
            // Collapsed rather than Hidden, so the button takes no layout space when the filter
            // cannot be configured externally.
            ConfigureExternallyVisibility = dataFilter.CanConfigureExternally ? Visibility.Visible : Visibility.Collapsed;
            // The apply button is shown only if at least one runtime parameter can be set; with no
            // parameters, or none settable, it stays collapsed.
            ApplyVisibility = dataFilter.FilterParameters.GetRuntimeParametersOfType<IRuntimeParameter>().Any(runtimeParameter => runtimeParameter.CanSet)
                ? Visibility.Visible
                : Visibility.Collapsed;

        }

        #endregion construction

        /// <summary>
        /// Gets or sets the configure externally visibility.
        /// </summary>
        public Visibility ConfigureExternallyVisibility
        {
            get => m_ConfigureExternallyVisibility;

            // Setters are private and raise change notification, so bindings see the values
            // assigned during construction and nothing outside can replace them.
            private set
            {
                m_ConfigureExternallyVisibility = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the configure externally command.
        /// </summary>
        public IOwsUICommand ConfigureExternallyCommand
        {
            get => m_ConfigureExternallyCommand;

            private set
            {
                m_ConfigureExternallyCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the apply command visibility.
        /// </summary>
        public Visibility ApplyVisibility
        {
            get => m_ApplyCommandVisibility;

            private set
            {
                m_ApplyCommandVisibility = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the apply command.
        /// </summary>
        public IOwsUICommand ApplyCommand
        {
            get => m_ApplyCommand;

            private set
            {
                m_ApplyCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get => m_Name;

            private set
            {
                m_Name = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the metatype.
        /// </summary>
        public MetaType MetaType
        {
            get => m_MetaType;

            private set
            {
                m_MetaType = value;
                RaisePropertyChanged();
            }
        }
    }
}
