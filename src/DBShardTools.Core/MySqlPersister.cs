using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DBShardTools.Core {
    /// <summary>
    /// The MySql Persister
    /// </summary>
    public class MySqlPersister : PersisterBase {

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <returns></returns>
        public override IDbConnection GetConnection() {
            // Each call returns a new, unopened connection, and callers dispose it.
            return new MySql.Data.MySqlClient.MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Gets the connection string builder.
        /// </summary>
        /// <returns></returns>
        public override IConnectionStringBuilder GetConnectionStringBuilder() {
            return new MySqlConnectionStringBuilder();
        }

        /// <summary>
        /// Gets the create table ddl.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public override string GetCreateTableDdl(string tableName) {
            string ddl = string.Empty;

            // Doubling backticks keeps a name from closing the quoted identifier. For example, a`b
            // becomes `a``b`. A null name becomes an empty string.
            string sql = string.Format(@"show create table `{0}`", (tableName ?? string.Empty).Replace("`", "``"));
            using (IDbConnection conn = GetConnection()) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = sql;
                IDataReader re = null;
                try {
                    re = cmd.ExecuteReader();
                    // The result of Read is not checked. For a missing table MySQL raises an error
                    // that the empty catch swallows, so the method returns an empty string, not
                    // null.
                    re.Read();
                    // Column 1 of SHOW CREATE TABLE holds the statement, and column 0 holds the
                    // table name.
                    ddl = re[1] as string;
                } catch (System.Exception) {
                } finally {
                    if (re != null) {
                        re.Close();
                    }
                }

            }

            if (!string.IsNullOrEmpty(ddl)) {
                // MySQL separates the lines with \n, and they are turned into \r\n. For example,
                // "a\nb" becomes "a\r\nb".
                ddl = ddl.Replace("\n", "\r\n");
            }

            return ddl;
        }

        /// <summary>
        /// Gets the alter table ddl.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public override string GetAlterTableDdl(string tableName) {
            // The shard service looks for the backtick-quoted name. A statement with an unquoted
            // name is rejected as an invalid table name.
            return string.Format("ALTER TABLE `{0}`",tableName);
        }

        /// <summary>
        /// Gets the drop table DDL.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public override string GetDropTableDdl(string tableName) {
            return string.Format("DROP TABLE `{0}`", tableName);
        }

        /// <summary>
        /// Gets the tables.
        /// </summary>
        /// <returns></returns>
        public override string[] GetTables() {
            List<string> list = new List<string>();

            string sql = @"show TABLES";
            using (IDbConnection conn = GetConnection()) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = sql;
                IDataReader re = null;
                try {
                    re = cmd.ExecuteReader();
                    while(re.Read()){
                        // The first column of SHOW TABLES is the table name. Errors are swallowed,
                        // so a failure yields an empty or partial array.
                        list.Add(re[0] as string);
                    }
                } catch (System.Exception) {
                } finally {
                    if (re != null) {
                        re.Close();
                    }
                }

            }

            return list.ToArray();
        }

        #region Properties
        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public override int Port {
            get {
                // Zero means unset and reads as 3306, so setting 0 also gives 3306.
                if (_port == 0) {
                    _port = 3306;
                }
                return _port;
            }
            set {
                _port = value;
            }
        }

        private int _port;


        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public override string UserName {
            get {
                // Null or empty reads as "root".
                if (string.IsNullOrEmpty(_userName)) {
                    _userName = "root";
                }
                return _userName;
            }
            set {
                _userName = value;
            }
        }
        private string _userName;
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override string Name {
            get {
                return "MySql";
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description {
            get {
                return "MySql";
            }
        }

        #endregion

    }
}
