// Stand-in for the SimpleSQL plugin the game calls: a manager component that loads the card
// database from a SQL script into an in-memory SQLite database, and the [PrimaryKey] attribute.
// The queries are handed on to sqlite-net (sqlite-net-pcl).
using System;
using System.Collections.Generic;

namespace SimpleSQL
{
    /// <summary>Marks the primary key of a record class; it is sqlite-net's own attribute.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : SQLite.PrimaryKeyAttribute
    {
    }

    public class SimpleSQLManager : UnityEngine.MonoBehaviour
    {
        /// <summary>The database as a plain SQL script (CREATE TABLE and INSERT statements).</summary>
        public UnityEngine.TextAsset databaseFile;

        SQLite.SQLiteConnection connection;

        /// <summary>
        /// Called by the engine once the fields are set: opens an in-memory database and runs the
        /// whole script in it. A missing script or a failing statement throws.
        /// </summary>
        void Awake()
        {
            if (databaseFile == null || databaseFile.text == null)
            {
                throw new InvalidOperationException("SimpleSQLManager: databaseFile is not set");
            }

            connection = new SQLite.SQLiteConnection(":memory:");

            // sqlite3_exec runs every statement of the script in turn, leaving SQLite itself to find
            // where each ends (semicolons inside quoted strings, comments and triggers included).
            string error;
            int result = SQLitePCL.raw.sqlite3_exec(connection.Handle, databaseFile.text, out error);
            if (result != SQLitePCL.raw.SQLITE_OK)
            {
                throw new InvalidOperationException("SimpleSQLManager: the database script failed: " + error);
            }
        }

        void OnDestroy()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        /// <summary>Every row of the query, mapped by column name onto T's properties.</summary>
        public List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            return Connection.Query<T>(sql, args);
        }

        /// <summary>The first row of the query, or default(T) with recordExists false when there is none.</summary>
        public T QueryFirstRecord<T>(out bool recordExists, string sql, params object[] args) where T : new()
        {
            foreach (T row in Connection.DeferredQuery<T>(sql, args))
            {
                recordExists = true;
                return row;
            }
            recordExists = false;
            return default(T);
        }

        SQLite.SQLiteConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    throw new InvalidOperationException("SimpleSQLManager: the database is not loaded (Awake has not run)");
                }
                return connection;
            }
        }
    }
}
