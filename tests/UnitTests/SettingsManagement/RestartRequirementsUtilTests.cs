using System;
using Evvovik.SettingsManagement.Resources;
using Xunit;
using Texts = Evvovik.SettingsManagement.Resources.Properties.Resources;

namespace UnitTests.SettingsManagement
{
    public class RestartRequirementsUtilTests
    {
        [Fact]
        public void MessageListsOnlyTheRequestedRestartsInFixedOrder()
        {
            // The false middle flag is left out; the header is followed by a blank line and each
            // listed item is prefixed with "* ".
            var message = RestartRequirementsUtil.BuildRestartRequirementMessage(true, false, true);

            var expected = Texts.GenericInterfaceRestartMessage + Environment.NewLine
                           + Environment.NewLine + "* " + Texts.AllClients
                           + Environment.NewLine + "* " + Texts.SidexisLinkServer;
            Assert.Equal(expected, message);
        }
    }
}
