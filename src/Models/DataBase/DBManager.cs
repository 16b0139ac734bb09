/*
 * Stores file records and the location rows that belong to them in a SQLite file in the
 * application directory. Inserts go through ExecuteCommand, which runs raw SQL in one transaction
 * and commits only when the delegate returns true. Queries and deletes go through
 * ExecuteWithDataContext, which enables foreign keys and then uses the LINQ to SQL mappings on
 * FileData and LocationData. InitDatabase deletes the file and recreates both tables, so it
 * discards all stored rows. During inserts, each new row's id is read back onto its object, which
 * lets location rows point to the file row inserted just before them.
 */
using GartaVia.Common;
using GartaVia.Common.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Data.SQLite;
using System.Threading;

namespace GartaVia.Models.DataBase
{
    class DBManager
    {
        /// <summary>
        /// Each open below builds its connection string from this builder, so every connection
        /// targets this one file.
        /// </summary>
        static string DBFilePath = Path.Combine(CommonUtil.GetAppDirectoryPath(), "FileProperties.db");
        static SQLiteConnectionStringBuilder ConnectionString = new SQLiteConnectionStringBuilder
        {
            DataSource = DBFilePath
        };

        /// <summary>
        /// Primary key column in both tables. It matches the "_id" Column names mapped on FileData
        /// and LocationData.
        /// </summary>
        static string CommonId = "_id";
        static string EnableForeignKeyCommand = "PRAGMA foreign_keys = true";

        // テーブル「files」
        static string FilesTable = "files";

        static string FilesColumnFileType = "file_type";
        static string FilesColumnRecType = "rec_type";
        static string FilesColumnFileName = "file_name";
        static string FilesColumnFilePath = "file_path";
        static string FilesColumnTitle = "title";
        static string FilesColumnRecDate = "rec_date";
        static string FilesColumnPlaybackDuration = "playback_duration";
        static string FilesColumnThumb = "thumb";
        static string FilesColumnRno = "rno_num";
        static string FilesColumnResolution = "resolution";

        static string CreateTableFilesCommand =
            $@"CREATE TABLE IF NOT EXISTS {FilesTable}" +
            $@"({CommonId} integer primary key autoincrement, " +
            $@"{FilesColumnFileType} integer not null, " +
            $@"{FilesColumnRecType} integer not null, " +
            $@"{FilesColumnFileName} nvarchar not null, " +
            $@"{FilesColumnFilePath} nvarchar not null, " +
            $@"{FilesColumnTitle} nvarchar, " +
            $@"{FilesColumnRecDate} numeric, " +
            $@"{FilesColumnPlaybackDuration} real, " +
            $@"{FilesColumnThumb} blob, " +
            $@"{FilesColumnRno} integer not null, " +
            $@"{FilesColumnResolution} integer not null)";

        static string InsertFilesCommand =
            $@"INSERT INTO {FilesTable}" +
            $@"({FilesColumnFileType},{FilesColumnRecType},{FilesColumnFileName},{FilesColumnFilePath}," +
            $@"{FilesColumnTitle},{FilesColumnRecDate},{FilesColumnPlaybackDuration},{FilesColumnThumb},{FilesColumnRno},{FilesColumnResolution})" +
            $@" VALUES (@{FilesColumnFileType},@{FilesColumnRecType},@{FilesColumnFileName},@{FilesColumnFilePath}," +
            $@"@{FilesColumnTitle},@{FilesColumnRecDate},@{FilesColumnPlaybackDuration},@{FilesColumnThumb},@{FilesColumnRno},@{FilesColumnResolution})";

        /// <summary>
        /// LAST_INSERT_ROWID is tracked per connection, so it returns the row that the same command
        /// inserted just before on this connection.
        /// </summary>
        static string LastInsertedFileCommand = $@"SELECT {CommonId} FROM {FilesTable} WHERE ROWID = LAST_INSERT_ROWID()";

        // テーブル「locations」
        static string LocationsTable = "locations";

        static string LocationsColumnFileId = "file_id";
        static string LocationsColumnLat = "lat";
        static string LocationsColumnLon = "lon";
        static string LocationsColumnTimestamp = "timestamp";
        static string LocationsColumnSpeed = "speed";

        static string CreateTableLocationsCommand =
            $@"CREATE TABLE IF NOT EXISTS {LocationsTable}" +
            $@"({CommonId} integer primary key autoincrement, " +
            $@"{LocationsColumnFileId} integer not null, " +
            $@"{LocationsColumnLat} real, " +
            $@"{LocationsColumnLon} real, " +
            $@"{LocationsColumnTimestamp} integer, " +
            $@"{LocationsColumnSpeed} real, " +
            $@"FOREIGN KEY ({LocationsColumnFileId}) REFERENCES {FilesTable} ({CommonId}) ON DELETE CASCADE)";
        static string InsertLocationsCommand =
            $@"INSERT INTO {LocationsTable}" +
            $@"({LocationsColumnFileId},{LocationsColumnLat},{LocationsColumnLon},{LocationsColumnTimestamp},{LocationsColumnSpeed})" +
            $@" VALUES (@{LocationsColumnFileId},@{LocationsColumnLat},@{LocationsColumnLon},@{LocationsColumnTimestamp},@{LocationsColumnSpeed})";
        static string LastInsertedLocationCommand = $@"SELECT {CommonId} FROM {LocationsTable} WHERE ROWID = LAST_INSERT_ROWID()";

        // 共通メソッド
        public static bool InitDatabase()
        {
            // The result is never set to false. A failure shows up as a DBException thrown by one
            // of the three steps.
            bool result = true;

            // The file is deleted before the tables are created, so every call starts from an
            // empty database. The files table is created before the locations table, which
            // references it.
            DeleteDBFile();
            CreateTableFiles();
            CreateTableLocations();

            return result;
        }

        /// <summary>
        /// Returns the delegate's result. When the delegate returns false, the transaction is
        /// rolled back. When the delegate throws, the transaction is disposed without a commit and
        /// the exception is wrapped in a DBException. Cancellation is rethrown unchanged, so
        /// callers can tell it apart from a database failure.
        /// </summary>
        static bool ExecuteCommand(Func<SQLiteCommand, bool> func)
        {
            bool result = false;
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(ConnectionString.ToString()))
                {
                    cn.Open();
                    using (SQLiteTransaction tr = cn.BeginTransaction())
                    {
                        using (SQLiteCommand command = cn.CreateCommand())
                        {
                            result = func(command);
                            if (result)
                                tr.Commit();
                            else
                                tr.Rollback();
                        }
                    }
                    cn.Close();
                }
            }
            catch (OperationCanceledException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new DBException("Failed to execute DB command.", e);
            }
            return result;
        }

        /// <summary>
        /// No transaction is opened here. Any writes rely on SubmitChanges, which the delegate must
        /// call. The method returns true whenever the delegate completes, and throws otherwise.
        /// </summary>
        static bool ExecuteWithDataContext(Action<DataContext> action)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(ConnectionString.ToString()))
                {
                    cn.Open();
                    using (SQLiteCommand command = cn.CreateCommand())
                    {
                        // 外部キー制約有効
                        command.CommandText = EnableForeignKeyCommand;
                        command.ExecuteNonQuery();
                    }
                    using (DataContext context = new DataContext(cn))
                    {
                        action.Invoke(context);
                    }
                    cn.Close();
                }
            }
            catch (OperationCanceledException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new DBException("Failed to operate DB context.", e);
            }
            return true;
        }

        static void DeleteDBFile()
        {
            try
            {
                // Pooled connections and unfinalized SQLite objects can keep the file open.
                // Clearing the pools and running finalizers releases them, because File.Delete
                // fails on Windows while a handle is open.
                SQLiteConnection.ClearAllPools();
                GC.Collect();
                GC.WaitForPendingFinalizers();

                if (File.Exists(DBFilePath))
                    File.Delete(DBFilePath);
            }
            catch (OperationCanceledException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new DBException("Failed to delete DB file.", e);
            }
        }

        #region 'テーブル files
        static void CreateTableFiles()
        {
            ExecuteCommand(delegate (SQLiteCommand command)
            {
                command.CommandText = CreateTableFilesCommand;
                command.ExecuteNonQuery();
                return true;
            });
        }
        /// <summary>
        /// A null or empty list returns false without opening the database. All files and their
        /// locations go into one transaction, so a single failed insert rolls back the whole batch.
        /// The token is checked after each file. A cancellation throws before the commit, so
        /// nothing from the batch is kept.
        /// </summary>
        public static bool InsertFiles(List<FileData> list, CancellationToken? cToken = null)
        {
            if (list == null || list.Count <= 0)
                return false;

            return ExecuteCommand(delegate (SQLiteCommand command)
            {
                bool result = true;
                foreach (FileData f in list)
                {
                    result &= InsertFile(command, f);
                    if (f.Locations != null && f.Locations.Count > 0)
                    {
                        foreach (LocationData l in f.Locations)
                        {
                            // InsertFile has just set f.Id from the new row, which links each
                            // location to the file row created in this same transaction.
                            l.FileId = f.Id;
                            result &= InsertLocation(command, l);
                        }
                    }
                    cToken?.ThrowIfCancellationRequested();
                }
                return result;
            });
        }
        /// <summary>
        /// Fills data.Id from the new row on success. The same command is reused for the whole
        /// batch, so its parameters are cleared and added again on every call.
        /// </summary>
        static bool InsertFile(SQLiteCommand command, FileData data)
        {
            bool result = false;

            command.CommandText = InsertFilesCommand;
            command.Parameters.Clear();
            command.Parameters.Add(FilesColumnFileType, DbType.Int32);
            command.Parameters.Add(FilesColumnRecType, DbType.Int32);
            command.Parameters.Add(FilesColumnFileName, DbType.String);
            command.Parameters.Add(FilesColumnFilePath, DbType.String);
            command.Parameters.Add(FilesColumnTitle, DbType.String);
            command.Parameters.Add(FilesColumnRecDate, DbType.DateTime);
            command.Parameters.Add(FilesColumnPlaybackDuration, DbType.Int64);
            command.Parameters.Add(FilesColumnThumb, DbType.Binary);
            command.Parameters.Add(FilesColumnRno, DbType.Int32);
            command.Parameters.Add(FilesColumnResolution, DbType.Int32);

            command.Parameters[FilesColumnFileType].Value = data.FileType;
            command.Parameters[FilesColumnRecType].Value = data.RecType;
            command.Parameters[FilesColumnFileName].Value = data.FileName;
            command.Parameters[FilesColumnFilePath].Value = data.FilePath;
            command.Parameters[FilesColumnTitle].Value = data.Title;
            command.Parameters[FilesColumnRecDate].Value = data.RecDate;
            command.Parameters[FilesColumnPlaybackDuration].Value = data.PlaybackDurationMillis;
            command.Parameters[FilesColumnThumb].Value = data.ThumbBin;
            command.Parameters[FilesColumnRno].Value = data.RNONumber;
            command.Parameters[FilesColumnResolution].Value = data.Resolution;

            // ExecuteNonQuery returns the number of affected rows, so a successful single-row
            // insert yields 1.
            result = command.ExecuteNonQuery() > 0;

            if (result)
            {
                // The same command is reused for the id query. The leftover parameters do no harm
                // because this SQL has no placeholders.
                command.CommandText = LastInsertedFileCommand;
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        // The value is converted to text and parsed back as an int, so an id above
                        // int.MaxValue would throw here.
                        data.Id = int.Parse(reader[CommonId].ToString());
                    }
                    else
                        return false;
                }
            }
            return result;
        }
        /// <summary>
        /// The ids become an IN condition. An empty list deletes nothing and still returns true.
        /// The location rows are removed by the cascade, because this path enables foreign keys.
        /// </summary>
        public static bool DeleteFiles(List<int> ids)
        {
            return ExecuteWithDataContext(delegate (DataContext context)
            {
                Table<FileData> table = context.GetTable<FileData>();
                var query = from x in table where ids.Contains(x.Id) select x;
                table.DeleteAllOnSubmit(query);                
                context.SubmitChanges();
            });
        }

        /// <summary>
        /// A value of -1 acts as a wildcard. For example, fileType 2 with recType -1 returns every
        /// file of type 2, whatever its rec type. Each file's locations are then loaded with a
        /// separate query and connection.
        /// </summary>
        public static List<FileData> FindFiles(int fileType, int recType)
        {
            List<FileData> result = null;
            ExecuteWithDataContext(delegate (DataContext context)
            {
                Table<FileData> table = context.GetTable<FileData>();
                var query = from x in table where (fileType == -1 || x.FileType == fileType) && (recType == -1 || x.RecType == recType) select x;
                result = query.ToList();
            });

            // The result is never null here, because ExecuteWithDataContext either runs the
            // delegate to the end or throws.
            foreach(FileData r in result)
            {
                var locations = FindLocations(r.Id);
                if (locations != null && locations.Count > 0)
                    r.Locations = locations;
            }
            return result;
        }
        #endregion

        #region 'テーブル locations
        static void CreateTableLocations()
        {
            ExecuteCommand(delegate (SQLiteCommand command)
            {
                command.CommandText = CreateTableLocationsCommand;
                command.ExecuteNonQuery();
                return true;
            });
        }
        /// <summary>
        /// Each item must already carry a valid FileId. A null or empty list returns false. One
        /// failed row rolls back the whole list.
        /// </summary>
        public static bool InsertLocations(List<LocationData> list)
        {
            if (list == null || list.Count <= 0)
                return false;
            return ExecuteCommand(delegate (SQLiteCommand command)
            {
                bool result = true;
                foreach (LocationData l in list)
                {
                    result &= InsertLocation(command, l);
                }
                return result;
            });
        }
        /// <summary>
        /// Works like InsertFile: it rebinds the parameters on the shared command, inserts one row,
        /// and on success copies the new _id into data.Id.
        /// </summary>
        static bool InsertLocation(SQLiteCommand command, LocationData data)
        {
            bool result = false;

            command.CommandText = InsertLocationsCommand;
            command.Parameters.Clear();
            command.Parameters.Add(LocationsColumnFileId, DbType.Int32);
            command.Parameters.Add(LocationsColumnLat, DbType.Double);
            command.Parameters.Add(LocationsColumnLon, DbType.Double);
            command.Parameters.Add(LocationsColumnTimestamp, DbType.DateTime);
            command.Parameters.Add(LocationsColumnSpeed, DbType.Double);

            command.Parameters[LocationsColumnFileId].Value = data.FileId;
            command.Parameters[LocationsColumnLat].Value = data.Lat;
            command.Parameters[LocationsColumnLon].Value = data.Lon;
            command.Parameters[LocationsColumnTimestamp].Value = data.TimeStamp;
            command.Parameters[LocationsColumnSpeed].Value = data.Speed;

            result = command.ExecuteNonQuery() > 0;

            if (result)
            {
                command.CommandText = LastInsertedLocationCommand;
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        data.Id = int.Parse(reader[CommonId].ToString());
                    }
                    else
                        return false;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns an empty list, not null, when the file has no locations.
        /// </summary>
        public static List<LocationData> FindLocations(int fileId)
        {
            List<LocationData> result = null;
            ExecuteWithDataContext(delegate (DataContext context)
            {
                Table<LocationData> table = context.GetTable<LocationData>();
                var query = from x in table where x.FileId == fileId select x;
                result = query.ToList();
            });
            return result;
        }
        #endregion
    }
}
