using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Writes the database connection into an NHibernate configuration file.
    /// </summary>
    public static class HibernateConfigurationOperations
    {
        public const string ConnectionStringPropertyName = "connection.connection_string";

        /// <summary>
        /// Sets the property "connection.connection_string" of the session factory in <see cref="IHibernateConfiguration.ConfigFile"/>
        /// to the connection string of <see cref="IHibernateConfiguration.DatabaseDescriptor"/>, adding the property when it is
        /// missing. The file must exist and contain a session-factory element.
        /// </summary>
        public static void WriteConnectionString(IHibernateConfiguration configuration, CancellationToken cancellationToken)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (configuration.DatabaseDescriptor == null) throw new ArgumentException("No database descriptor is given.", nameof(configuration));
            if (string.IsNullOrWhiteSpace(configuration.ConfigFile)) throw new ArgumentException("No configuration file is given.", nameof(configuration));

            cancellationToken.ThrowIfCancellationRequested();

            if (!File.Exists(configuration.ConfigFile))
            {
                throw new FileNotFoundException($"The NHibernate configuration file '{configuration.ConfigFile}' does not exist.", configuration.ConfigFile);
            }

            var document = XDocument.Load(configuration.ConfigFile, LoadOptions.PreserveWhitespace);
            // The element is matched by local name, so a file with or without the NHibernate XML
            // namespace is found. Only the first one in document order is changed.
            var sessionFactory = document.Descendants().FirstOrDefault(element => element.Name.LocalName == "session-factory");
            if (sessionFactory == null)
            {
                throw new InvalidOperationException($"The NHibernate configuration file '{configuration.ConfigFile}' has no session-factory element.");
            }

            // A new property takes the session factory's namespace. Otherwise it would be written
            // with an empty namespace declaration and not count as one of its properties.
            var ns = sessionFactory.Name.Namespace;
            // Only direct children are searched, and only the first property with the name is set.
            // Further duplicates stay as they are.
            var property = sessionFactory.Elements(ns + "property")
                .FirstOrDefault(element => (string)element.Attribute("name") == ConnectionStringPropertyName);
            if (property == null)
            {
                property = new XElement(ns + "property", new XAttribute("name", ConnectionStringPropertyName));
                sessionFactory.Add(property);
            }

            property.Value = configuration.DatabaseDescriptor.BuildConnectionString();

            // This is the last check, so a cancelled run leaves the file unchanged.
            cancellationToken.ThrowIfCancellationRequested();
            // Together with PreserveWhitespace on load, DisableFormatting keeps the file's own
            // layout apart from the changed value.
            document.Save(configuration.ConfigFile, SaveOptions.DisableFormatting);
        }
    }
}
