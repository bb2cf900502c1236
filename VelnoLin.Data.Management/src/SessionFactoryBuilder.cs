using System.Data;
using System.IO;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Tool.hbm2ddl;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// Builds the server's NHibernate session factory: part 071's mappings (with part 072's of the patient records) over
    /// the SQLite file in the data folder (its schema created when the file is first made), or part 072's over SQL Server.
    /// </summary>
    public static class SessionFactoryBuilder
    {
        public static ISessionFactory Build(DatabaseSettings settings)
        {
            if (settings.UseSqlServer)
            {
                return Fluently.Configure()
                    .Database(MsSqlConfiguration.MsSql2012.ConnectionString(settings.ConnectionString))
                    .Mappings(m => m.FluentMappings.AddFromAssemblyOf<Mapping.SqlServer.DeviceMapping>()
                        // The records whose mappings part 072 holds only in another version (or not at all) take part 071's.
                        .Add<Mapping.SQLite.FindingMapping>()
                        .Add<Mapping.SQLite.HardwareComponentMapping>()
                        .Add<Mapping.SQLite.MediaBaseDescriptorMapping>()
                        .Add<Mapping.SQLite.OwsUserMapping>()
                        .Add<Mapping.SQLite.QualityCheckMapping>()
                        .Add<Mapping.SQLite.QualityCheckStandardMapping>())
                    .BuildSessionFactory();
            }

            Directory.CreateDirectory(settings.DataFolder);
            var isNew = !File.Exists(settings.DatabaseFilePath);

            return Fluently.Configure()
                .Database(SQLiteConfiguration.Standard.UsingFile(settings.DatabaseFilePath).Driver<SqliteDriver>().Dialect<CaseInsensitiveSQLiteDialect>())
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<Mapping.SQLite.DeviceMapping>()
                    // Part 071's patient mappings are of another version of the records; part 072's map the DTOs.
                    .Add<Mapping.SqlServer.PatientMapping>()
                    .Add<Mapping.SqlServer.PatientCompactMapping>())
                .ExposeConfiguration(c =>
                {
                    c.AddAuxiliaryDatabaseObject(new NHibernate.Mapping.SimpleAuxiliaryDatabaseObject(QualityCheckSummaryView.Create, QualityCheckSummaryView.Drop));
                    if (isNew)
                        new SchemaExport(c).Create(false, true);
                })
                .BuildSessionFactory();
        }

        /// <summary>
        /// SQLite with text columns that compare and sort without regard to case (NOCASE), as the product's SQL Server
        /// database does with its default collation: the program's queries rely on it (the V4 patient list's strict
        /// search compares lower-cased names for equality).
        /// </summary>
        public sealed class CaseInsensitiveSQLiteDialect : NHibernate.Dialect.SQLiteDialect
        {
            protected override void RegisterColumnTypes()
            {
                base.RegisterColumnTypes();
                RegisterColumnType(DbType.String, "TEXT COLLATE NOCASE");
                RegisterColumnType(DbType.AnsiString, "TEXT COLLATE NOCASE");
                RegisterColumnType(DbType.StringFixedLength, "TEXT COLLATE NOCASE");
                RegisterColumnType(DbType.AnsiStringFixedLength, "TEXT COLLATE NOCASE");
            }
        }
    }
}
