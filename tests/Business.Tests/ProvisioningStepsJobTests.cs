using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.Requests;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// Runs the configuration file and hibernate configuration steps on real files in a fresh temp
    /// folder that is removed after each test.
    /// </summary>
    public class ProvisioningStepsJobTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps the folders of concurrent or leftover runs
        /// apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "hprov-" + Guid.NewGuid().ToString("N"));

        public ProvisioningStepsJobTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>The state the requests are built from when the job runs, as the wizard's model is.</summary>
        private sealed class Model
        {
            public string InstallLocation { get; set; }

            public string UncPath { get; set; }

            /// <summary>
            /// The default key selects the uncPath attribute of the root element that WriteFiles
            /// writes. A test overrides it with a key that selects nothing.
            /// </summary>
            public string XPathKey { get; set; } = "RepositoryRoot/@uncPath";

            /// <summary>
            /// Built from the property values current at the call, so values set after CreateJob
            /// still count.
            /// </summary>
            public ModifyXmlConfigurationFilesRequest GetConfigurationFileRequest() => new ModifyXmlConfigurationFilesRequest(new[]
            {
                new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "MediaShare.config"), new[] { new KeyValuePair<string, string>(XPathKey, UncPath) }),
            });

            public HibernateConfigurationRequest GetHibernateConfigurationRequest() =>
                new HibernateConfigurationRequest(Path.Combine(InstallLocation, "hibernate.cfg"), @"server01\SIDEXIS_SQL", "PDATA_SQLEXPRESS", "user", "secret");
        }

        private IEnumerable<AsyncActionStep> CreateJob(Model model)
        {
            var registrar = new ActionStepRegistrar<ActionStepExecutionContext<Model>>()
                .Register("ConfigurationFile", "Configuration File Provisioning", new JobStepMessages(), c => new ConfigurationFileStep(), c => c.ActionStepStateData.GetConfigurationFileRequest)
                .Register("HibernateConfiguration", "Hibernate Configuration", new JobStepMessages(), c => new HibernateConfigurationStep(), c => c.ActionStepStateData.GetHibernateConfigurationRequest);
            // The context has no logger here.
            var factory = new AsyncActionStepFactory<ActionStepExecutionContext<Model>>(new ActionStepExecutionContext<Model>(null, model));
            // Select is lazy: the steps are only created when the returned sequence is enumerated,
            // in key order.
            return new[] { "ConfigurationFile", "HibernateConfiguration" }.Select(key => factory.CreateAsyncActionStep(registrar.Get(key)));
        }

        private void WriteFiles()
        {
            // uncPath starts empty, so an unchanged file can be recognized by the attribute
            // staying empty.
            File.WriteAllText(Path.Combine(_folder, "MediaShare.config"), "<RepositoryRoot uncPath=\"\" secUncPath=\"\" />");
            File.WriteAllText(Path.Combine(_folder, "hibernate.cfg"),
                "<hibernate-configuration xmlns=\"urn:nhibernate-configuration-2.2\"><session-factory><property name=\"dialect\">x</property></session-factory></hibernate-configuration>");
        }

        [Fact]
        public async Task Job_runs_the_registered_steps_in_order_with_requests_built_from_the_state_at_run_time()
        {
            WriteFiles();
            var model = new Model { InstallLocation = _folder };
            var job = CreateJob(model);
            // Set after the job is created, to show that the request is built when the step runs.
            model.UncPath = @"\\server01\PDATA";

            var response = await AsyncJobManager.ExecuteActionStepsAsync(job);

            Assert.True(response.Succeeded);
            Assert.Equal(@"\\server01\PDATA", (string)XDocument.Load(Path.Combine(_folder, "MediaShare.config")).Root.Attribute("uncPath"));
            var hibernate = File.ReadAllText(Path.Combine(_folder, "hibernate.cfg"));
            Assert.Contains("connection.connection_string", hibernate);
            Assert.Contains("PDATA_SQLEXPRESS", hibernate);
        }

        [Fact]
        public async Task A_key_that_selects_nothing_fails_the_job_before_any_file_changes()
        {
            WriteFiles();
            var model = new Model { InstallLocation = _folder, UncPath = @"\\server01\PDATA", XPathKey = "Missing/Element/@uncPath" };

            var response = await AsyncJobManager.ExecuteActionStepsAsync(CreateJob(model));

            Assert.False(response.Succeeded);
            Assert.Contains(response.Hints, h => h.Message.Contains("Missing/Element/@uncPath"));
            // Neither file changed. The configuration file kept its empty attribute, and the
            // hibernate step after the failing one did not run.
            Assert.Equal(string.Empty, (string)XDocument.Load(Path.Combine(_folder, "MediaShare.config")).Root.Attribute("uncPath"));
            Assert.DoesNotContain("connection.connection_string", File.ReadAllText(Path.Combine(_folder, "hibernate.cfg")));
        }
    }
}
