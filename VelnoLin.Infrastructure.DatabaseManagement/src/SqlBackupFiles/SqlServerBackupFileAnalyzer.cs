using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    /// <summary>
    /// What the header of a SQL Server backup file tells.
    /// </summary>
    public class SqlServerBackupFileInfo
    {
        public bool IsTapeFormat { get; set; }

        /// <summary>The internal database version of the backed-up database (e.g. 706 for SQL Server 2012).</summary>
        public int? InternalSqlServerVersion { get; set; }

        /// <summary>
        /// The database the backup set names: the data set name of the MTF set block, without the " - Full
        /// Database Backup"-style suffix that backup tools append ("PDATA_SQLEXPRESS-Full Database Backup").
        /// </summary>
        public string DatabaseName { get; set; }

        public string SqlServerVersionString => SqlServerBackupFileCompatibility.GetSqlServerVersionName(InternalSqlServerVersion);

        public bool IsSqlServerBackupFile() => IsTapeFormat;
    }

    /// <summary>
    /// Reads the Microsoft Tape Format header of an uncompressed SQL Server backup: the file starts with a TAPE
    /// block, and the first MSCI block (on a 0x200 boundary) holds the database's internal version at 0xAC.
    /// </summary>
    public class SqlServerBackupFileAnalyzer
    {
        private const int BlockSize = 0x200;
        private const int MaxBlocksSearched = 100;
        private const int VersionOffsetInMsciBlock = 0xAC;

        public Task<SqlServerBackupFileInfo> AnalyzeSqlServerBackupFileAsync(string backupFile, CancellationToken cancellationToken)
        {
            return Task.Run(() => Analyze(backupFile, cancellationToken), cancellationToken);
        }

        private static SqlServerBackupFileInfo Analyze(string backupFile, CancellationToken cancellationToken)
        {
            var info = new SqlServerBackupFileInfo();
            using (var stream = new FileStream(backupFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var header = new byte[4];
                if (stream.Read(header, 0, 4) != 4 || Encoding.ASCII.GetString(header) != "TAPE")
                {
                    return info;
                }

                info.IsTapeFormat = true;
                for (var block = 1; block <= MaxBlocksSearched; block++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var offset = (long)block * BlockSize;
                    if (offset + VersionOffsetInMsciBlock + 2 > stream.Length)
                    {
                        break;
                    }

                    stream.Seek(offset, SeekOrigin.Begin);
                    if (stream.Read(header, 0, 4) != 4)
                    {
                        break;
                    }

                    var blockType = Encoding.ASCII.GetString(header);
                    if (blockType == "SSET" && info.DatabaseName == null)
                    {
                        info.DatabaseName = ReadDataSetName(stream, offset);
                    }

                    if (blockType != "MSCI")
                    {
                        continue;
                    }

                    var version = new byte[2];
                    stream.Seek(offset + VersionOffsetInMsciBlock, SeekOrigin.Begin);
                    if (stream.Read(version, 0, 2) == 2)
                    {
                        info.InternalSqlServerVersion = BitConverter.ToUInt16(version, 0);
                    }

                    break;
                }
            }

            return info;
        }

        /// <summary>
        /// The set block's data set name: the string type at 0x30 of the block header (1 ANSI, 2 Unicode) and the
        /// name's size and offset (from the block's start) at 0x40.
        /// </summary>
        private static string ReadDataSetName(Stream stream, long blockOffset)
        {
            var fields = new byte[0x44];
            stream.Seek(blockOffset, SeekOrigin.Begin);
            if (stream.Read(fields, 0, fields.Length) != fields.Length)
            {
                return null;
            }

            var size = BitConverter.ToUInt16(fields, 0x40);
            var nameOffset = BitConverter.ToUInt16(fields, 0x42);
            if (size == 0 || blockOffset + nameOffset + size > stream.Length)
            {
                return null;
            }

            var name = new byte[size];
            stream.Seek(blockOffset + nameOffset, SeekOrigin.Begin);
            stream.Read(name, 0, size);
            var text = (fields[0x30] == 2 ? Encoding.Unicode : Encoding.Default).GetString(name).TrimEnd('\0');
            var suffix = text.IndexOf("-Full Database Backup", StringComparison.OrdinalIgnoreCase);
            return (suffix > 0 ? text.Substring(0, suffix) : text).Trim();
        }
    }

    /// <summary>
    /// Whether a backup of one internal database version can be restored on an instance of another: a SQL
    /// Server restores backups of its own and of older versions only.
    /// </summary>
    public static class SqlServerBackupFileCompatibility
    {
        public static (bool IsCompatible, string ReasonMessage) CheckForSqlBackupFileCompatibility(int backupInternalVersion, int targetInternalVersion)
        {
            var backup = $"{GetSqlServerVersionName(backupInternalVersion)} (internal version {backupInternalVersion})";
            var target = $"{GetSqlServerVersionName(targetInternalVersion)} (internal version {targetInternalVersion})";
            return backupInternalVersion <= targetInternalVersion
                ? (true, $"The backup of {backup} can be restored on the instance of {target}.")
                : (false, $"The backup of {backup} is newer than the instance of {target} and cannot be restored there.");
        }

        public static string GetSqlServerVersionName(int? internalVersion)
        {
            switch (internalVersion)
            {
                case null: return "an unknown SQL Server version";
                case 539: return "SQL Server 2000";
                case 611:
                case 612: return "SQL Server 2005";
                case 655: return "SQL Server 2008";
                case 660:
                case 661: return "SQL Server 2008 R2";
                case 706: return "SQL Server 2012";
                case 782: return "SQL Server 2014";
                case 852: return "SQL Server 2016";
                case 869: return "SQL Server 2017";
                case 904: return "SQL Server 2019";
                case 957: return "SQL Server 2022";
                default: return $"SQL Server (internal version {internalVersion})";
            }
        }
    }
}
