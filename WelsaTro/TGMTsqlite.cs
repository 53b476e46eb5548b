/*
 * SQLite access for the program's own database, database.db in the current directory. Every call
 * opens its own connection and runs under one lock, so calls from several threads take turns.
 * The first call picks the bundled e_sqlite3 native library; whenever the database file does not
 * exist yet it is created and the schema in database.sql is run on it. Failures are written to
 * the console and reported as -1 or null instead of being thrown.
 */
using System;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;

namespace WelsaTro
{
    public class TGMTsqlite
    {
        private const string DATABASE_FILE = "database.db";
        private const string SCHEMA_FILE = "database.sql";
        private const string CONNECTION_STRING = "Data Source=" + DATABASE_FILE;

        private static TGMTsqlite m_instance;
        private static readonly object m_lock = new object();
        private static bool m_providerSet;

        private TGMTsqlite()
        {
        }

        public static TGMTsqlite GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new TGMTsqlite();
            }
            return m_instance;
        }

        /// <summary>
        /// Chọn thư viện SQLite và tạo database từ database.sql nếu chưa có file. Gọi trong lock.
        /// </summary>
        private void EnsureDatabase()
        {
            if (!m_providerSet)
            {
                SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
                m_providerSet = true;
            }

            if (File.Exists(DATABASE_FILE))
            {
                return;
            }

            // The schema is read before the connection creates the file, so a missing schema file
            // leaves no empty database behind and the next call tries again.
            string schema = File.ReadAllText(SCHEMA_FILE);
            using (SqliteConnection connection = new SqliteConnection(CONNECTION_STRING))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = schema;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs execute on a command holding sql, on a connection of its own; failure is given
        /// back when anything throws.
        /// </summary>
        private T Run<T>(string sql, Func<SqliteCommand, T> execute, T failure)
        {
            lock (m_lock)
            {
                try
                {
                    EnsureDatabase();
                    using (SqliteConnection connection = new SqliteConnection(CONNECTION_STRING))
                    {
                        connection.Open();
                        using (SqliteCommand command = connection.CreateCommand())
                        {
                            command.CommandText = sql;
                            return execute(command);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return failure;
                }
            }
        }

        /// <returns>Số dòng bị thay đổi, -1 nếu lỗi</returns>
        public int ExecuteNonQuery(string sql)
        {
            return Run(sql, command => command.ExecuteNonQuery(), -1);
        }

        /// <returns>id của dòng vừa thêm, -1 nếu lỗi</returns>
        public long ExecuteInsert(string sql)
        {
            return Run(sql, command =>
            {
                command.ExecuteNonQuery();
                command.CommandText = "select last_insert_rowid()";
                return (long)command.ExecuteScalar();
            }, -1L);
        }

        /// <returns>DataSet với kết quả trong Tables[0], null nếu lỗi</returns>
        public DataSet LoadData(string sql)
        {
            return Run(sql, command =>
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    DataTable table = new DataTable();
                    table.Load(reader);

                    DataSet dataSet = new DataSet();
                    dataSet.Tables.Add(table);
                    return dataSet;
                }
            }, null);
        }
    }
}
