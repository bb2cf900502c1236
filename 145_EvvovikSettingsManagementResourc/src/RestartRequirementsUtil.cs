/*
 * Builds a localized restart notice: a generic header, then one bulleted line for each component
 * whose flag is true, with all texts taken from the Properties.Resources class.
 */
using Evvovik.SettingsManagement.Resources.Properties;
using System;
namespace Evvovik.SettingsManagement.Resources
{
    public static class RestartRequirementsUtil
    {
        #region Public Methods
        public static string BuildRestartRequirementMessage(bool restartAllClients, bool restartServer, bool restartSidexisLink)
        {
            // The header ends with a newline, and each bullet adds another newline before it, so a
            // blank line separates header and list. If all flags are false, only the header and
            // one newline are returned.
            var requirementMessage = Resources.Properties.Resources.GenericInterfaceRestartMessage + Environment.NewLine;
            // Bullets always appear in this order: clients, server, link server.
            if (restartAllClients)
                requirementMessage += Environment.NewLine + "* " + Resources.Properties.Resources.AllClients;
            if (restartServer)
                requirementMessage += Environment.NewLine + "* " + Resources.Properties.Resources.SidexisServer;
            if (restartSidexisLink)
                requirementMessage += Environment.NewLine + "* " + Resources.Properties.Resources.SidexisLinkServer;
            return requirementMessage;
        }
        #endregion
    }
}
