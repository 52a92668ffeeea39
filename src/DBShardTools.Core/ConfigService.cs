/*
 * Keeps named database connection settings in a local SQLite file, Config.db, in a Connection
 * table that the constructor creates when it is missing. Each public method opens its own
 * short-lived SQLite connection, so calls share no connection or transaction. Passwords are
 * protected on the way in by AddConnectionParameters and unprotected on the way out by
 * UnprotectPassword, so callers see plain text while the table holds protected values.
 * SaveConnection chooses insert or update by first asking IsConnectionExists about the name, which
 * the table keeps unique.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.DataProtection;

namespace DBShardTools.Core {
    /// <summary>
    /// The config service impl
    /// </summary>
    public class ConfigService : IConfigService {

        /// <summary>
        /// The connection string
        /// </summary>
        public const string ConnectionString = "Data Source=Config.db;Version=3";

        /// <summary>
        /// Protects the saved passwords, with keys kept in the user's profile, apart from Config.db
        /// </summary>
        private static readonly IDataProtector PasswordProtector = DataProtectionProvider.Create("DBShardTools").CreateProtector("ConfigService.Password");

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigService"/> class, creating the Connection table when it is missing.
        /// </summary>
        public ConfigService() {
            // Opening creates Config.db when it does not exist yet, so the first construction also
            // creates the database file.
            using (IDbConnection conn = new SQLiteConnection(ConnectionString)) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                // The unique Name is the key the other methods rely on: IsConnectionExists expects
                // a count of 0 or 1, GetConnection reads only the first row, and inserting an
                // existing name violates the constraint and throws.
                cmd.CommandText = @"create table if not exists Connection(Id integer primary key autoincrement,Name text not null unique,
                                    DatabaseType text,Host text,Port integer,Database text,UserName text,Password text)";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds the connection.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="databaseType">Type of the database.</param>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="database">The database.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public bool AddConnection(string name, string databaseType, string host, int port, string database, string userName, string password) {
            // Id is left out so that autoincrement assigns it; the parameter names must match the
            // ones AddConnectionParameters adds.
            string sql = @"insert into Connection(Name,Host,Port,UserName,Password,DatabaseType,Database)
                                                                 values(@Name,@Host,@Port,@UserName,@Password,@DatabaseType,@Database)";
            using (IDbConnection conn = new SQLiteConnection(ConnectionString)) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = sql;
                // The password is protected here, and null values become empty strings, before the
                // command runs.
                AddConnectionParameters(cmd, name, databaseType, host, port, database, userName, password);

                // True is returned only after the insert succeeds; a failure such as a duplicate
                // Name reaches the caller as an exception, never as false.
                try {
                    cmd.ExecuteNonQuery();
                    return true;
                } catch (System.Exception e) {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Saves the connection.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="databaseType">Type of the database.</param>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="database">The database.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public bool SaveConnection(string name, string databaseType, string host, int port, string database, string userName, string password) {
            // An unknown name is inserted and a known name is updated, so callers can save without
            // checking first.
            if (!IsConnectionExists(name)) {
                return AddConnection(name, databaseType, host, port, database, userName, password);
            }

            return SaveConnectionInternal(name, databaseType, host, port, database, userName, password);
        }

        private bool SaveConnectionInternal(string name, string databaseType, string host, int port, string database, string userName, string password) {
            if (!IsConnectionExists(name)) {
                return AddConnection(name, databaseType, host, port, database, userName, password);
            }


            // Rows are matched by Name, so this path cannot rename a connection, and Id stays
            // unchanged.
            string sql = @"update  Connection set Host=@Host,Port=@Port,UserName=@UserName,Password=@Password,DatabaseType=@DatabaseType,Database=@Database where Name=@Name";
            using (IDbConnection conn = new SQLiteConnection(ConnectionString)) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = sql;
                AddConnectionParameters(cmd, name, databaseType, host, port, database, userName, password);

                try {
                    cmd.ExecuteNonQuery();
                    return true;
                } catch (System.Exception e) {
                    throw e;
                }
            }
        }


        /// <summary>
        /// Determines whether [is connection exists] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public bool IsConnectionExists(string name) {
            // Because Name is unique, the count is 0 or 1.
            string sql = @"select count(*) from  Connection where Name=@Name";
            using (IDbConnection conn = new SQLiteConnection(ConnectionString)) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = sql;
                AddParameter(cmd, "@Name", name);

                try {
                    object count = cmd.ExecuteScalar();
                    // SQLite returns count(*) boxed as Int64, so the unboxing cast must use Int64
                    // and not int.
                    if (count != null && (Int64)count == 1) {
                        return true;
                    }
                } catch (System.Exception e) {
                    throw e;
                }
            }

            return false;

        }


        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public IConnection GetConnection(string name) {
            // Columns are read by name below, so their order in the table does not matter.
            string sql = @"select * from  Connection where Name=@Name";
            using (IDbConnection conn = new SQLiteConnection(ConnectionString)) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = sql;
                AddParameter(cmd, "@Name", name);

                try {
                    using IDataReader re = cmd.ExecuteReader();
                    // Only the first row is read, which is enough because Name is unique; when no
                    // row matches, control falls through to the null return.
                    if (re.Read()) {
                        Connection c = new Connection();
                        c.Id = Convert.ToInt32(re["Id"]);
                        c.Name = Convert.ToString(re["Name"]);
                        c.DatabaseType= Convert.ToString(re["DatabaseType"]);
                        c.Host = Convert.ToString(re["Host"]);
                        // Rows written through this class always have an integer Port, so the
                        // conversion has a value to work on.
                        c.Port = Convert.ToInt32(re["Port"]);
                        c.Database = Convert.ToString(re["Database"]);
                        c.UserName = Convert.ToString(re["UserName"]);
                        // A password that cannot be unprotected is returned as stored, not as an
                        // error.
                        c.Password = UnprotectPassword(Convert.ToString(re["Password"]));

                        return c;
                    }
                } catch (System.Exception e) {
                    throw e;
                }
            }

            // Null, not an exception, signals that no connection has this name.
            return null;
        }

        /// <summary>
        /// Gets the connections.
        /// </summary>
        /// <returns></returns>
        public IConnection[] GetConnections() {
            // With no ORDER BY, rows come back in whatever order SQLite gives; an empty table
            // yields an empty array, not null.
            string sql = @"select * from  Connection";
            using (IDbConnection conn = new SQLiteConnection(ConnectionString)) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = sql;
                List<IConnection> list = new List<IConnection>();
                try {
                    using IDataReader re = cmd.ExecuteReader();
                    while (re.Read()) {
                        Connection c = new Connection();
                        c.Id = Convert.ToInt32(re["Id"]);
                        c.Name = Convert.ToString(re["Name"]);
                        c.DatabaseType = Convert.ToString(re["DatabaseType"]);
                        c.Host = Convert.ToString(re["Host"]);
                        c.Port = Convert.ToInt32(re["Port"]);
                        c.Database = Convert.ToString(re["Database"]);
                        c.UserName = Convert.ToString(re["UserName"]);
                        c.Password = UnprotectPassword(Convert.ToString(re["Password"]));

                        list.Add(c);
                    }

                    return list.ToArray();

                } catch (System.Exception e) {
                    throw e;
                }
            }
        }

        private static void AddConnectionParameters(IDbCommand cmd, string name, string databaseType, string host, int port, string database, string userName, string password) {
            AddParameter(cmd, "@Name", name);
            AddParameter(cmd, "@Host", host);
            AddParameter(cmd, "@Port", port);
            AddParameter(cmd, "@UserName", userName);
            // A null password is protected as an empty string, so it reads back as "" rather than
            // null.
            AddParameter(cmd, "@Password", PasswordProtector.Protect(password ?? string.Empty));
            AddParameter(cmd, "@DatabaseType", databaseType);
            AddParameter(cmd, "@Database", database);
        }

        /// <summary>
        /// Unprotect throws CryptographicException for any input it cannot read with this
        /// protector's purpose and keys, and every such value is returned unchanged.
        /// </summary>
        private static string UnprotectPassword(string password) {
            try {
                return PasswordProtector.Unprotect(password);
            } catch (CryptographicException) {
                // saved unprotected, before passwords were protected
                return password;
            }
        }

        private static void AddParameter(IDbCommand cmd, string name, object value) {
            IDbDataParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = name;
            // Null becomes an empty string, so text columns written here hold '' instead of NULL.
            parameter.Value = value ?? string.Empty;
            cmd.Parameters.Add(parameter);
        }

    }
}
