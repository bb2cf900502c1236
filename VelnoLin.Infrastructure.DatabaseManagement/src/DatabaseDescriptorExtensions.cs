using System;
using System.Globalization;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public static class DatabaseDescriptorExtensions
    {
        /// <summary>
        /// The server host and port of the descriptor's data source ("host\instance,port"; no port gives null).
        /// </summary>
        public static (string ServerHost, int? Port) GetServerDetails(this DatabaseDescriptor databaseDescriptor)
        {
            if (databaseDescriptor == null) throw new ArgumentNullException(nameof(databaseDescriptor));

            var source = (databaseDescriptor.DataSource ?? string.Empty).Trim();
            if (source.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase)) source = source.Substring(4);
            int? port = null;
            var comma = source.IndexOf(',');
            if (comma >= 0)
            {
                if (int.TryParse(source.Substring(comma + 1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed)) port = parsed;
                source = source.Substring(0, comma);
            }

            var slash = source.IndexOf('\\');
            return (slash < 0 ? source : source.Substring(0, slash), port);
        }

        /// <summary>
        /// A copy of the descriptor (the data source as the descriptor gives it); changing the copy leaves the descriptor as it is.
        /// </summary>
        internal static DatabaseDescriptor Copy(this DatabaseDescriptor databaseDescriptor)
        {
            return new DatabaseDescriptor
            {
                DatabaseSystem = databaseDescriptor.DatabaseSystem,
                ServerHostName = databaseDescriptor.ServerHostName,
                ServerInstanceName = databaseDescriptor.ServerInstanceName,
                ServerPort = databaseDescriptor.ServerPort,
                DataSource = databaseDescriptor.DataSource,
                DatabaseName = databaseDescriptor.DatabaseName,
                UseIntegratedSecurity = databaseDescriptor.UseIntegratedSecurity,
                User = databaseDescriptor.User,
                Password = databaseDescriptor.Password
            };
        }
    }
}
