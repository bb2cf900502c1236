/*
 * Runs SQL against one fixed table over a single SQL Server connection that the constructor opens,
 * limiting inserts, reads and counts to rows whose Client column matches a Guid. A transaction
 * held in a field links the calls: StartTransaction creates it, Insert and Read join it, and
 * Commit or Rollback ends it. Most failures are caught, logged through the optional logger and
 * returned as 0, false or null instead of being thrown. PrepareDatabase checks that the table
 * exists and then empties it for all clients.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.SystemHealth.ServerModule.Database
{
    /// <summary>
    /// Provides methods to access the database
    /// </summary>
    public class DBWrapper
    {
        #region Objects
        private readonly System.Data.SqlClient.SqlConnection _conn;
        private readonly string _tableName;
        private readonly ILogger _logger;
        /// <summary>
        /// The transaction that Insert and Read join, or null when none is open; ClearTable,
        /// CheckTable and CountRows do not pass it to their commands.
        /// </summary>
        private System.Data.SqlClient.SqlTransaction _curTransaction;
        #endregion

        #region Methods

        /// <summary>
        /// The connection opens here without a catch, so a bad connection string throws to the
        /// caller. Without a logger service the logger stays null and LogException does nothing.
        /// </summary>
        internal DBWrapper(string connectionString, ILoggerService loggerService = null)
        {
            _conn = new System.Data.SqlClient.SqlConnection();
            _conn.ConnectionString = connectionString;
            _conn.Open();
            //Set it to hard coded to make it easier to overcome old bugs.
            _tableName = "PerformanceMeasurements";
            _logger = loggerService?.GetLogger(GetType());
        }

        internal string TableName => _tableName;

        internal void PrepareDatabase()
        {
            // A missing table is only logged and nothing is deleted; when the table exists,
            // ClearTable(null) removes the rows of every client.
            if (!CheckTable())
            {
                _logger?.Error($"Database table {_tableName} is not available.");
                return;
            }

            ClearTable(null);
        }

        internal int CountRows(Guid clientName)
        {
            var retVal = 0;
            try
            {
                // The count runs in its own transaction that is always rolled back, so it changes
                // nothing and leaves _curTransaction alone. Any failure gives 0 without a log
                // entry, the same result as a client with no rows.
                var cmd = _conn.BeginTransaction();
                retVal = Convert.ToInt32(new System.Data.SqlClient.SqlCommand("Select count(*) from dbo." + _tableName + " WHERE Client = '" + clientName + "'", _conn, cmd).ExecuteScalar());
                cmd.Rollback();
            }
            catch (Exception)
            {
                retVal = 0;
            }
            return retVal;
        }

        internal bool StartTransaction()
        {
            try
            {
                // An unfinished earlier transaction is rolled back, never committed, before the
                // new one begins.
                if (_curTransaction != null)
                {
                    _curTransaction.Rollback();

                }
                _curTransaction = _conn.BeginTransaction();
                return true;
            }
            catch (Exception e)
            {
                LogException(e);
                return false;
            }
        }

        internal bool Commit()
        {
            var retVal = false;
            try
            {
                // With no open transaction this throws; the catch logs it and returns false, and
                // clears the field on failure as well.
                _curTransaction.Commit();
                _curTransaction = null;
                retVal = true;
            }
            catch (Exception e)
            {
                LogException(e);
                _curTransaction = null;
            }
            return retVal;
        }

        internal bool Rollback()
        {
            var retVal = false;
            try
            {
                // Unlike Commit, a failed rollback leaves _curTransaction set, so the next
                // StartTransaction tries to roll it back again.
                _curTransaction.Rollback();
                _curTransaction = null;
                retVal = true;
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return retVal;
        }

        internal void Close()
        {
            try
            {
                _conn.Close();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal int Insert(Guid client, Dictionary<string, string> data)
        {
            try
            {
                var first = true;
                var values = string.Empty;
                var columns = string.Empty;
                // Columns and values are joined in dictionary order, and values go in as raw SQL
                // text, so string values must carry their own quotes. For example
                // {"Cpu":"12","Host":"'a'"} gives (Cpu,Host, Client) VALUES (12,'a', '<guid>').
                foreach (var item in data)
                {
                    columns = columns + (first ? string.Empty : ",") + item.Key;
                    values = values + (first ? string.Empty : ",") + item.Value;
                    first = false;
                }
                columns += ", Client";
                values += ", '" + client + "'";
                var query = "INSERT INTO dbo." + _tableName;
                query = query + "(" + columns + ") VALUES (" + values + ")";
                var cmd = new System.Data.SqlClient.SqlCommand(query, _conn, _curTransaction);
                return cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                LogException(e);
                return 0;
            }
        }

        internal List<List<object>> Read(Guid client, string query)
        {
            var retVal = new List<List<object>>();
            try
            {
                // The client filter is appended with AND, so query must already hold a WHERE
                // clause. For example "WHERE Cpu > 5" becomes "... WHERE Cpu > 5 AND Client =
                // '<guid>'".
                var cmd = new System.Data.SqlClient.SqlCommand("SELECT * from " + _tableName + " " + query + " AND Client = '" + client + "'", _conn, _curTransaction);
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Each row becomes a list of its column values in column order. No matching
                    // rows give an empty list, while a failure gives null.
                    var curEntry = new List<object>();
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        curEntry.Add(reader[i]);
                    }
                    retVal.Add(curEntry);
                }
                reader.Close();
            }
            catch (Exception e)
            {
                LogException(e);
                retVal = null;
            }
            return retVal;
        }

        public void ClearTable(Guid? client)
        {
            // A null client leaves the filter empty, so every row of the table is deleted.
            var filter = client == null ? string.Empty : " WHERE Client = '" + (client == null ? null : client.ToString()) + "'";
            try
            {
                new System.Data.SqlClient.SqlCommand("DELETE FROM dbo." + _tableName + filter, _conn).ExecuteNonQuery();
            }
            catch (Exception e)
            {
                LogException(e);
            }

        }

        protected void LogException(Exception exception)
        {
            if (_logger == null)
                return;

            _logger.Error(exception);
        }

        internal bool CheckTable()
        {
            var query = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME = '" + _tableName + "'";
            var retVal = false;
            try
            {
                // True when at least one base table in the current database has this name, in any
                // schema; a failure is logged and gives false.
                retVal = Convert.ToInt32(new System.Data.SqlClient.SqlCommand(query, _conn).ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                LogException(e);
                retVal = false;
            }
            return retVal;
        }

        #endregion

    }
}
