using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// An ODBC data source pointing at a database of a SQL Server instance.
    /// </summary>
    public class OdbcDatasourceRequest : IOdbcDatasource
    {
        public OdbcDatasourceRequest(string name, string description, string serverUri, string database)
        {
            Name = name;
            Description = description;
            ServerUri = serverUri;
            Database = database;
        }

        public string Name { get; }

        public string Description { get; }

        public string ServerUri { get; }

        public string Database { get; }
    }
}
