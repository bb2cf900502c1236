using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Configuration;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Evvovik.SystemHealth.ServerModule.Database
{
    /// <summary>
    /// Class for checking the database performance
    /// </summary>
    public class DBHealthMonitor
    {
        /// <summary>
        /// A new wrapper is created for each CheckHealth call, and that call closes it.
        /// </summary>
        private readonly Func<DBWrapper> _dbWrapperFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// Creates the DBHealthMonitor instance
        /// </summary>
        public DBHealthMonitor(Func<DBWrapper> dbWrapperFactory, ILoggerService loggerService)
        {
            _dbWrapperFactory = dbWrapperFactory ?? throw new ArgumentNullException(nameof(dbWrapperFactory));
            // The logger may be null when no logger service is given, so every use of it goes
            // through ?. .
            _logger = loggerService?.GetLogger(typeof(DBHealthMonitor));
        }

        /// <summary>
        /// Start the database performance test
        /// </summary>
        /// <returns>list with measured performance values</returns>
        internal List<PerformanceMeasurement> CheckHealth(Dictionary<EnumMeasurementType, DatabaseMeasurementConfiguration> configs, List<EnumMeasurementType> measurementTypes, long maxTimeMilliseconds, bool executeTests, CancellationToken cancellationToken)
        {
            List<PerformanceMeasurement> list = new List<PerformanceMeasurement>();
            DBWrapper db = null;
            Guid handle = Guid.Empty;

            try
            {
                db = _dbWrapperFactory();

                if (!db.CheckTable())
                {
                    throw new InvalidOperationException("The database table " + db.TableName + " is not available.");
                }

                // One handle tags every row written in this run, so ClearTable at the end removes
                // exactly these rows.
                handle = Guid.NewGuid();

                // Shared by all tests. The commit tests fill it and the read test consumes it, so
                // commits must run before reads.
                List<Guid> keys = new List<Guid>();

                // Each large commit always holds 1000 rows. The configured NumberOfItems sets how
                // many commits run: 3 means up to 3000 rows.
                if (measurementTypes.Contains(EnumMeasurementType.LARGE_COMMITS))
                {
                    list.Add(
                         CheckLargeCommits(db, handle, configs[EnumMeasurementType.LARGE_COMMITS], 1000, maxTimeMilliseconds, executeTests, keys, cancellationToken));
                }

                if (measurementTypes.Contains(EnumMeasurementType.SMALL_COMMITS))
                {
                    list.Add(
                        CheckSmallCommits(db, handle, configs[EnumMeasurementType.SMALL_COMMITS], maxTimeMilliseconds, executeTests, keys, cancellationToken));
                }

                if (measurementTypes.Contains(EnumMeasurementType.EXACT_SEARCH_READ))
                {
                    //In case no keys are available we need to a large commit (additional read time will be used)
                    if ((keys.Count == 0) && (executeTests))
                    {
                        // This result is not added to the list. The configs must hold a
                        // LARGE_COMMITS entry even when only reads are requested, or the lookup
                        // throws KeyNotFoundException.
                        CheckLargeCommits(db, handle, configs[EnumMeasurementType.LARGE_COMMITS], 1000, maxTimeMilliseconds, true, keys, cancellationToken);
                    }
                    list.Add(
                        CheckReadPerformance(db, handle, configs[EnumMeasurementType.EXACT_SEARCH_READ], maxTimeMilliseconds, executeTests, keys, cancellationToken));
                }

                //Remove all the data
                db.ClearTable(handle);
            }
            catch (Exception ex)
            {
                _logger?.Error(ex);
                //We have an error --> we can't rollback the transaction, but the rows of this run are removed
                if (db != null && handle != Guid.Empty)
                {
                    db.ClearTable(handle);
                }
                throw;
            }
            finally
            {
                db?.Close();
            }

            return list;
        }

        /// <summary>
        /// Check the read performance
        /// </summary>
        /// <param name="db">the database</param>
        /// <param name="clientHandle">a valid handle</param>
        /// <param name="maxTimeMilliseconds">maximum time to read (data available)</param>
        /// <param name="keys">the keys of the rows containing valid data</param>
        internal PerformanceMeasurement CheckReadPerformance(DBWrapper db, Guid clientHandle, DatabaseMeasurementConfiguration config, long maxTimeMilliseconds, bool executeTests, List<Guid> keys, CancellationToken cancellationToken)
        {
            // The reads run inside a transaction that is rolled back afterwards, so this test
            // writes nothing.
            PerformanceMeasurement performanceMeasurement = new PerformanceMeasurement(EnumMeasurementType.EXACT_SEARCH_READ, $"{config.NumberOfItems} non-indexed exact search reads", cancellationToken, maxTimeMilliseconds, config);
            if (executeTests)
            {
                db.StartTransaction();
                performanceMeasurement.StartTimer();

                if (keys.Count > config.NumberOfItems)
                {
                    // Trims the shared list so that at most NumberOfItems keys are read. For
                    // example, 1000 keys with NumberOfItems 200 keeps the first 200. The caller's
                    // list is shortened too. With fewer keys than configured, fewer reads run.
                    keys.RemoveRange(config.NumberOfItems, keys.Count - config.NumberOfItems);
                }

                foreach (Guid key in keys)
                {
                    // Stops once the measurement's time limit or the cancellation token ends the
                    // run. The timer still stops below, so the partial time is recorded.
                    if (!performanceMeasurement.CanProceed())
                    {
                        break;
                    }
                    // A failed read is recorded, as a failed commit is, and the next key is read.
                    if (ReadData(db, clientHandle, key) == null)
                    {
                        performanceMeasurement.Error("DB read failed");
                    }
                }

                performanceMeasurement.StopTimer();
                db.Rollback();
            }
            return performanceMeasurement;
        }

        internal List<List<object>> ReadData(DBWrapper db, Guid clientHandle, Guid key)
        {
            // Matches the Name column exactly. Guid.ToString gives the 36-character hyphenated
            // form, the same text GenerateRandomData stored.
            string condition = " where Name = '" + key.ToString() + "'";
            return db.Read(clientHandle, condition);
        }

        /// <summary>
        /// Check the performance of small commits (X times an commit with one item and non-commited data in DB)
        /// </summary>
        /// <param name="db">the database</param>
        /// <param name="maxTimeMilliseconds">maximum time to insert</param>
        /// <returns>the performance measurement</returns>
        internal PerformanceMeasurement CheckSmallCommits(DBWrapper db, Guid tableHandle, DatabaseMeasurementConfiguration config, long maxTimeMilliseconds, bool executeTests, List<Guid> keys, CancellationToken cancellationToken)
        {
            PerformanceMeasurement performanceMeasurement = new PerformanceMeasurement(EnumMeasurementType.SMALL_COMMITS, $"{config.NumberOfItems} small commits", cancellationToken, maxTimeMilliseconds, config);
            if (executeTests)
            {
                performanceMeasurement.StartTimer();

                for (int i = 0; i < config.NumberOfItems; i++)
                {
                    if (!performanceMeasurement.CanProceed())
                    {
                        break;
                    }
                    // Each iteration is its own transaction holding one row, so NumberOfItems
                    // commits are timed.
                    db.StartTransaction();
                    Guid? guid = InsertData(db, tableHandle);
                    if (guid != null)
                    {
                        keys.Add(guid.Value);
                    }

                    // A failed commit is recorded, but the loop goes on. The key was already added
                    // to keys before the commit.
                    if (!db.Commit())
                    {
                        performanceMeasurement.Error("DB commit failed");
                    }
                }
                performanceMeasurement.StopTimer();
            }
            return performanceMeasurement;
        }

        /// <summary>
        /// Check the performance of large commits (X times an commit with numberOfItems items and empty database table)
        /// </summary>
        /// <param name="db">the database</param>
        /// <param name="maxTimeMilliseconds">maximum time to insert</param>
        /// <returns>the performance measurement</returns>
        internal PerformanceMeasurement CheckLargeCommits(DBWrapper db, Guid tableHandle, DatabaseMeasurementConfiguration config, int numberOfRows, long maxTimeMilliseconds, bool executeTests, List<Guid> keys, CancellationToken cancellationToken)
        {
            PerformanceMeasurement performanceMeasurement = new PerformanceMeasurement(EnumMeasurementType.LARGE_COMMITS, $"{config.NumberOfItems} large commits of {numberOfRows} items", cancellationToken, maxTimeMilliseconds, config);
            if (executeTests)
            {
                performanceMeasurement.StartTimer();
                for (int i = 0; i < config.NumberOfItems; i++)
                {
                    if (!performanceMeasurement.CanProceed())
                    {
                        break;
                    }
                    db.StartTransaction();
                    // Checked inside the batch as well, so a long batch can stop partway. The rows
                    // inserted so far are still committed.
                    for (int numberOfRow = 0; numberOfRow < numberOfRows; numberOfRow++)
                    {
                        if (!performanceMeasurement.CanProceed())
                        {
                            break;
                        }
                        Guid? guid = InsertData(db, tableHandle);
                        if (guid != null)
                        {
                            keys.Add(guid.Value);
                        }
                    }
                    // A failed commit is recorded and the next batch still starts.
                    if (!db.Commit())
                    {
                        performanceMeasurement.Error("DB commit failed");
                    }

                }
                performanceMeasurement.StopTimer();
            }
            return performanceMeasurement;
        }



        /// <summary>
        /// Insert random data to the database
        /// </summary>
        /// <param name="db">the database</param>
        /// <returns>key of created data</returns>
        internal Guid? InsertData(DBWrapper db, Guid tableHandle)
        {
            //generate the statement
            Dictionary<string, string> data = GenerateRandomData(out Guid guid);

            //insert into database
            if (db.Insert(tableHandle, data) > 0)
            {
                // The key is returned only when Insert reports at least one affected row.
                return guid;
            }
            else
            {
                // Null tells callers not to record a key for this row.
                return null;
            }
        }

        /// <summary>
        /// Creates random data for insertion purposes
        /// </summary>
        /// <param name="key">the key (Guid) of generated row </param>
        /// <returns>the row</returns>
        private Dictionary<string, string> GenerateRandomData(out Guid key)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            key = Guid.NewGuid();
            // The value carries its own single quotes, so Insert receives quoted literal text. The
            // condition in ReadData quotes the same string, so reads match it.
            data["Name"] = "'" + key.ToString() + "'";

            return data;
        }
    }
}
