using System;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// NHibernate driver for the SQLite provider at hand: Mono's own (Mono.Data.Sqlite) when running under Mono,
    /// else System.Data.SQLite.
    /// </summary>
    public sealed class SqliteDriver : NHibernate.Driver.ReflectionBasedDriver
    {
        /// <summary>
        /// The type Mono.Runtime exists only under Mono. It is checked once, so every driver in the
        /// process picks the same provider.
        /// </summary>
        public static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        public SqliteDriver()
            : base(
                IsMono ? "Mono.Data.Sqlite" : "System.Data.SQLite",
                IsMono ? "Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756" : "System.Data.SQLite",
                IsMono ? "Mono.Data.Sqlite.SqliteConnection" : "System.Data.SQLite.SQLiteConnection",
                IsMono ? "Mono.Data.Sqlite.SqliteCommand" : "System.Data.SQLite.SQLiteCommand")
        {
        }

        public override bool UseNamedPrefixInSql => true;

        public override bool UseNamedPrefixInParameter => true;

        public override string NamedPrefix => "@";

        /// <summary>
        /// NHibernate must not open a second reader on a connection while one is still open.
        /// </summary>
        public override bool SupportsMultipleOpenReaders => false;
    }
}
