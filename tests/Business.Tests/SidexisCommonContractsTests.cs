using System;
using System.IO;
using System.Xml.Serialization;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Xunit;

namespace Business.Tests
{
    public class SidexisCommonContractsTests
    {
        /// <summary>
        /// The INI section dictionary must survive an XmlSerializer round trip along with the date.
        /// </summary>
        [Fact]
        public void EmigrationConfiguration_KeepsItsIniSectionThroughXmlStorage()
        {
            var configuration = new EmigrationConfiguration { LastRunDateTime = new DateTime(2024, 1, 2) };
            configuration.SiFileDbIni_EmigrationSection["ForgetMax"] = "5";
            configuration.SiFileDbIni_EmigrationSection["ForgetStart"] = "01.02.2020";

            var serializer = new XmlSerializer(typeof(EmigrationConfiguration));
            var writer = new StringWriter();
            serializer.Serialize(writer, configuration);
            var restored = (EmigrationConfiguration)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.Equal(configuration.LastRunDateTime, restored.LastRunDateTime);
            // ToString puts each entry on its own line in the order shown, indented by two spaces
            // and ending in CRLF.
            Assert.Equal("SiFileDbIni_EmigrationSection:\r\n  ForgetMax = 5\r\n  ForgetStart = 01.02.2020\r\n", restored.ToString());
        }

        [Fact]
        public void OrderProductionConfiguration_IsModified_ComparesPartnersByValue()
        {
            var stored = new OrderProductionConfiguration();
            stored.OrderProductionConfigurationItems.Add(new OrderProductionConfigurationItem { PartnerName = "Lab" });
            var sameIgnoringCase = new OrderProductionConfiguration();
            sameIgnoringCase.OrderProductionConfigurationItems.Add(new OrderProductionConfigurationItem { PartnerName = "LAB" });
            var changed = new OrderProductionConfiguration();
            changed.OrderProductionConfigurationItems.Add(new OrderProductionConfigurationItem { PartnerName = "Lab", IsAccounting = true });

            // Partner names are compared ignoring case, but a changed flag counts as a
            // modification.
            Assert.False(stored.IsModified(sameIgnoringCase));
            Assert.True(stored.IsModified(changed));
            // An empty configuration and null both count as modified.
            Assert.True(stored.IsModified(new OrderProductionConfiguration()));
            Assert.True(stored.IsModified(null));
        }

        [Fact]
        public void ExaminationInterruptor_AnyRegisteredCheckCanVetoTermination()
        {
            var interruptor = new ExaminationWorkflowStepTerminationInterruptor();
            Func<bool> allow = () => true;
            var canLeave = true;
            Func<bool> veto = () => canLeave;

            // With no check registered, termination is allowed.
            Assert.True(interruptor.CanTerminate());
            interruptor.RegisterInterruptor(allow);
            interruptor.RegisterInterruptor(veto);
            canLeave = false;
            Assert.False(interruptor.CanTerminate());
            canLeave = true;
            Assert.True(interruptor.CanTerminate());
            // Keeps both delegates reachable until here, so neither can be collected while the
            // assertions run.
            GC.KeepAlive(allow);
            GC.KeepAlive(veto);
        }
    }
}
