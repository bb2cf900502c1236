using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Resources.Properties;
using Evvovik.Exposure.Client.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Selectors
{
    /// <summary>Provides the datatemplate that fits to the listbox with ExposureViewModel as itemsource</summary>                                                                        
    public class ExposureViewListBoxDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are set from markup; if one is left unset, SelectTemplate returns null
        /// for its case.
        /// </summary>
        private DataTemplate exposureViewListBoxDataTemplate;
        private DataTemplate exposureViewFirstListBoxDataTemplate;

        /// <summary>Gets or sets the template for ordinary devices.</summary>
        public DataTemplate ExposureViewListBoxDataTemplate
        {
            get => exposureViewListBoxDataTemplate;

            set => exposureViewListBoxDataTemplate = value;
        }

        /// <summary>Gets or sets the template for the import device.</summary>
        public DataTemplate ExposureViewFirstListBoxDataTemplate
        {
            get => exposureViewFirstListBoxDataTemplate;

            set => exposureViewFirstListBoxDataTemplate = value;
        }

        /// <summary>Selects the template based on the location of the device.</summary>
        /// <param name="item">The item.</param>
        /// <param name="container">The container.</param>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            IDeviceModel iDevice = item as IDeviceModel;

            // Only an item that is an IDeviceModel located at the import location gets the first
            // template; a null item or any other type falls through to the ordinary template.
            if (iDevice != null && iDevice.Location == BasicResources.UnitLocationImport)
            {
                return ExposureViewFirstListBoxDataTemplate;
            }
            else
            {
                return ExposureViewListBoxDataTemplate;
            }
        }
    }
}
