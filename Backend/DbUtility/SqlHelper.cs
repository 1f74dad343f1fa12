/*
 * Opens SQLite connections and runs statements on them, each call on its own connection that is
 * closed when the call returns. The first open for a given connection string runs the embedded
 * schema script, so every later command finds its tables. The helpers return the rows affected,
 * the first value, a loaded DataTable, or, for a batch, one value per parameter set inside a
 * single transaction.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace DbUtility
{
    /// <summary>
    /// Runs SQL on test1.db in the working directory, as DatabaseManager opens it. The first
    /// connection to a database makes sure the tables of Schema.sql exist.
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// A relative path, so the file is looked up in the process's working directory. The field
        /// is public and writable, and a changed value counts as a new database that gets the
        /// schema again.
        /// </summary>
        public static string ConnectionString = "Data Source=test1.db;";

        /// <summary>
        /// Read once, when the class is first used, from the manifest resource named "Schema.sql".
        /// </summary>
        private static readonly string Schema = ReadSchema();
        /// <summary>
        /// Holds the connection strings whose schema has already run; it is also the lock object.
        /// </summary>
        private static readonly HashSet<string> Prepared = new HashSet<string>();

        private static string ReadSchema()
        {
            using (var stream = typeof(SqlHelper).Assembly.GetManifestResourceStream("Schema.sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static SQLiteConnection OpenConnection()
        {
            var connection = new SQLiteConnection(ConnectionString);
            connection.Open();
            // The lock keeps two threads opening at the same time from both running the schema.
            lock (Prepared)
            {
                if (!Prepared.Contains(ConnectionString))
                {
                    using (var cmd = new SQLiteCommand(Schema, connection))
                    {
                        // The whole script runs as one command, so it can hold several statements.
                        cmd.ExecuteNonQuery();
                    }
                    // Recorded only after the script succeeds, so a failed run is tried again on
                    // the next open.
                    Prepared.Add(ConnectionString);
                }
            }
            return connection;
        }

        private static SQLiteCommand CreateCommand(SQLiteConnection connection, string sql, int commandType, SQLiteParameter[] parameters)
        {
            // The caller passes CommandType as an int; every shown caller passes CommandType.Text.
            var cmd = new SQLiteCommand(sql, connection) { CommandType = (CommandType)commandType };
            // Null parameters are allowed and add nothing.
            if (parameters != null) cmd.Parameters.AddRange(parameters);
            return cmd;
        }

        public static int ExecuteNonQuery(string sql, int commandType, params SQLiteParameter[] parameters)
        {
            using (var connection = OpenConnection())
            using (var cmd = CreateCommand(connection, sql, commandType, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs one statement once per parameter set in a single transaction, all rows or none;
        /// returns each run's first value, in order.
        /// </summary>
        public static List<object> ExecuteScalarInTransaction(string sql, int commandType, IEnumerable<SQLiteParameter[]> parameterSets)
        {
            using (var connection = OpenConnection())
            using (var transaction = connection.BeginTransaction())
            {
                var values = new List<object>();
                // The sets are enumerated here, inside the transaction, so a projection such as
                // BatchAdd's Select builds its parameters one model at a time.
                foreach (var parameters in parameterSets)
                {
                    using (var cmd = CreateCommand(connection, sql, commandType, parameters))
                    {
                        // With BatchAdd's RETURNING clause, each value is the key of the row that
                        // run inserted.
                        values.Add(cmd.ExecuteScalar());
                    }
                }
                // Reached only if every run succeeded; an exception skips it, and disposing the
                // open transaction rolls back every insert.
                transaction.Commit();
                return values;
            }
        }

        public static object ExecuteScalar(string sql, int commandType, params SQLiteParameter[] parameters)
        {
            using (var connection = OpenConnection())
            using (var cmd = CreateCommand(connection, sql, commandType, parameters))
            {
                return cmd.ExecuteScalar();
            }
        }

        public static DataTable ExecuteDataTable(string sql, int commandType, params SQLiteParameter[] parameters)
        {
            using (var connection = OpenConnection())
            using (var cmd = CreateCommand(connection, sql, commandType, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                var table = new DataTable();
                // Load reads every row before the connection closes, so the table stays usable
                // after return.
                table.Load(reader);
                return table;
            }
        }
    }
}
