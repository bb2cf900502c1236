/*
 * Tracks the GUIDs of legacy plugins reported as installed and answers whether the DICOM worklist
 * plugin is among them. AddPluginGuid must be called for that GUID before IsWlsInstalled can
 * return true, and the list only grows.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.LegacyVoidPlugins;
using System.Collections.Generic;
using System;

namespace Evvovik.Sidexis.Business.Common.Configuration.LegacyVoidPlugins
{
    public class LegacyVoidPluginRegistrar : ILegacyVoidPluginRegistrar
    {
        readonly Guid _dicomWorklistGuid;
        List<Guid> _installedLegacyPlugins;

        #region Constructors
        public LegacyVoidPluginRegistrar()
        {
            // The GUID that IsWlsInstalled looks for.
            _dicomWorklistGuid = new Guid("{FD0109F2-B7EC-4895-8883-072BD5EE21C2}");

            _installedLegacyPlugins = new List<Guid>();
        }
        #endregion

        public bool IsWlsInstalled()
        {
            // Stays false until AddPluginGuid has received this exact GUID.
            return _installedLegacyPlugins.Contains(_dicomWorklistGuid);
        }

        #region Methods
        public void AddPluginGuid(Guid guid)
        {
            // Skipping duplicates keeps each GUID in the list once.
            if (_installedLegacyPlugins.Contains(guid))
            {
                return;
            }
            _installedLegacyPlugins.Add(guid);
        }
        #endregion
    }
}
