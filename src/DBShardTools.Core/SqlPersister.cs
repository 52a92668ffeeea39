using System;
using System.Data;

namespace DBShardTools.Core {
    /// <summary>
    /// The Sql Persister
    /// </summary>
    public class SqlPersister : PersisterBase {
        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <returns></returns>
        public override IDbConnection GetConnection() {
            // Returns a new connection that is not yet open. PersisterBase opens it and disposes
            // it for each command, and TestConnection only closes it.
            return new System.Data.SqlClient.SqlConnection(ConnectionString);
        }

        /// <summary>
        /// Gets the connection string builder.
        /// </summary>
        /// <returns></returns>
        public override IConnectionStringBuilder GetConnectionStringBuilder() {
            // ConnectionString asks for a builder on every read, so this persister always uses the
            // "Data Source=host,port" form.
            return new SqlConnectionStringBuilder();
        }

        #region Properties
        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public override int Port {
            get {
                // Zero means unset and falls back to 1433. The fallback is stored, and setting 0
                // later gives 1433 again on the next read.
                if (_port == 0) {
                    _port = 1433;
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
                // A null or empty user name falls back to sa, and the fallback is stored for later
                // reads.
                if (string.IsNullOrEmpty(_userName)) {
                    _userName = "sa";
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
                return "Sql";
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description {
            get {
                return "SQL Server";
            }
        }

        #endregion

        #region Not implemented members
        /// <summary>
        /// Gets the create table ddl.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public override string GetCreateTableDdl(string tableName) {
            // This persister does not generate DDL, so callers must supply the DDL text for
            // ShardService themselves.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the alter table ddl.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public override string GetAlterTableDdl(string tableName) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the drop table DDL.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public override string GetDropTableDdl(string tableName) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the tables.
        /// </summary>
        /// <returns></returns>
        public override string[] GetTables() {
            throw new NotSupportedException();
        }
        #endregion
    }
}
