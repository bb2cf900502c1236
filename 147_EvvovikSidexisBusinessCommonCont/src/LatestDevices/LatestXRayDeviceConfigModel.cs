/*
 * Keeps the last device model name for each classic take type in a station-specific
 * XRayDeviceConfiguration. The constructor loads the stored list at once, and lookups read that
 * in-memory list. Every update writes the whole list back and then reloads it, so the cached list
 * is whatever the store returns after each write.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.LatestDevices
{
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.Model.Contracts.Configuration;

    public class LatestXRayDeviceConfigModel
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private List<XRayDeviceItem> _xRayDeviceItemList;

        public LatestXRayDeviceConfigModel(IOwsCategorizedConfiguration owsConfiguration)
        {
            _owsConfiguration = owsConfiguration;
            _xRayDeviceItemList = new List<XRayDeviceItem>();
            LoadConfiguration();
        }

        /// <summary>
        /// SingleOrDefault throws if two items share a take type, so take types must stay unique.
        /// UpdateOrCreateXRayDeviceItem keeps them unique for the items it adds.
        /// </summary>
        public XRayDeviceItem GetItemForClassicTakeType(string classicTakeType)
        {
            return _xRayDeviceItemList.SingleOrDefault(xRayDeviceItem => xRayDeviceItem.ClassicTakeType == classicTakeType);
        }

        public bool IsConfigEmpty()
        {
            return !_xRayDeviceItemList.Any();
        }

        /// <summary>
        /// Either appends the given item object itself or copies only its DeviceModelName onto the
        /// existing entry. In both cases the store is rewritten immediately.
        /// </summary>
        public void UpdateOrCreateXRayDeviceItem(XRayDeviceItem searchedItem)
        {
            var itemToUpdate = GetItemForClassicTakeType(searchedItem.ClassicTakeType);

            if (itemToUpdate == null)
            {
                _xRayDeviceItemList.Add(searchedItem);
            }
            else
            {
                itemToUpdate.DeviceModelName = searchedItem.DeviceModelName;
            }

            SaveConfiguration();
        }

        private void LoadConfiguration()
        {
            var loadedConfig = _owsConfiguration.LoadStationSpecificConfigurationFor<XRayDeviceConfiguration>();

            // A stored configuration without a list yields an empty list, so IsConfigEmpty returns
            // true instead of throwing.
            _xRayDeviceItemList = loadedConfig.XRayDeviceItemList ?? new List<XRayDeviceItem>();
        }

        private void SaveConfiguration()
        {
            var configToSave = new XRayDeviceConfiguration
            {
                XRayDeviceItemList = _xRayDeviceItemList
            };

            _owsConfiguration.StoreStationSpecificConfigurationFor(configToSave);

            // Reloading after the store makes the cached list match what the configuration store
            // returns, rather than the list that was just written.
            LoadConfiguration();
        }
    }
}
