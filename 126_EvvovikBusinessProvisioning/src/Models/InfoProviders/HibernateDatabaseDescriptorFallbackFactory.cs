using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Models.InfoProviders
{
    /// <summary>
    /// The databases that the NHibernate configuration files (*.cfg.xml) of a folder connect to, read from each
    /// file's connection string property.
    /// </summary>
    public class HibernateDatabaseDescriptorFallbackFactory : IDatabaseDescriptorFallbackFactory
    {
        public IEnumerable<DatabaseDescriptor> Build(string hibernateConfigDirectory)
        {
            // A null, empty or missing directory gives an empty sequence instead of an exception.
            if (string.IsNullOrEmpty(hibernateConfigDirectory) || !Directory.Exists(hibernateConfigDirectory))
            {
                return Enumerable.Empty<DatabaseDescriptor>();
            }

            // Only the first matching property of each file counts, compared by local name, so an
            // XML namespace does not matter. Blank values are skipped. ToList reads every file at
            // once, so one unparsable file makes the whole call throw.
            return Directory.GetFiles(hibernateConfigDirectory, "*.cfg.xml")
                .Select(file => XDocument.Load(file).Descendants()
                    .FirstOrDefault(e => e.Name.LocalName == "property" && (string)e.Attribute("name") == HibernateConfigurationOperations.ConnectionStringPropertyName)?.Value)
                .Where(connectionString => !string.IsNullOrWhiteSpace(connectionString))
                .Select(connectionString => new SqlServerDatabaseDescriptorBuilder().PopulateByConnectionString(connectionString).Build())
                .ToList();
        }
    }
}
