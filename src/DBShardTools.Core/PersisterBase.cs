using System.Data;

namespace DBShardTools.Core {
    /// <summary>
    /// Defines base class for all persisters
    /// </summary>
    public abstract class PersisterBase : IPersister {

        #region Abstract properties & methods
        /// <summary>
        /// Gets the create table ddl.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public abstract string GetCreateTableDdl(string tableName);

        /// <summary>
        /// Gets the alter table ddl.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public abstract string GetAlterTableDdl(string tableName);

        /// <summary>
        /// Gets the drop table DDL.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public abstract string GetDropTableDdl(string tableName);

        /// <summary>
        /// Gets the tables.
        /// </summary>
        /// <returns></returns>
        public abstract string[] GetTables();

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <returns></returns>
        public abstract IDbConnection GetConnection();

        /// <summary>
        /// Gets the connection string builder.
        /// </summary>
        /// <returns></returns>
        public abstract IConnectionStringBuilder GetConnectionStringBuilder();

        #endregion

        #region IPersister Members

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public virtual string ConnectionString {
            // Rebuilt on every read from the current Host, Port, UserName, Password and Database,
            // so property changes apply to the next connection opened.
            get { return GetConnectionStringBuilder().BuildConnectionString(this); }
        }

        /// <summary>
        /// Executes the no query.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        public virtual int ExecuteNoQuery(string commandText) {
            int value = 0;
            // Each call opens its own connection and disposes it when the using block ends, so
            // calls share no connection state.
            using (IDbConnection conn = GetConnection()) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = commandText;

                try {
                    value = cmd.ExecuteNonQuery();
                } catch (System.Exception e) {
                    throw e;
                }
            }

            return value;
        }

        /// <summary>
        /// Executes the no query bulky.
        /// </summary>
        /// <param name="allCommandText">All command text.</param>
        /// <returns>how many rows affected</returns>
        /// <exception cref="System.Exception">Throw any exception if some task failed</exception>
        public int ExecuteNoQueryBulky(string[] allCommandText) {
            int value = 0;
            using (IDbConnection conn = GetConnection()) {
                IDbCommand cmd = conn.CreateCommand();
                conn.Open();

                // Runs all statements on one command inside one transaction. If any statement
                // fails, the ones already run are rolled back and the exception is rethrown.
                // Engines that commit DDL implicitly, such as MySQL, may keep tables already
                // changed despite the rollback.
                IDbTransaction tran = conn.BeginTransaction();
                cmd.Transaction = tran;
                try {
                    // An empty array commits an empty transaction and returns zero.
                    foreach (string s in allCommandText) {
                        cmd.CommandText = s;
                        // Adds up the count each statement reports. The total is returned only
                        // after the commit succeeds.
                        value += cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                } catch (System.Exception e) {
                    tran.Rollback();
                    throw e;
                }
            }

            return value;
        }


        /// <summary>
        /// Tests the connection.
        /// </summary>
        /// <returns></returns>
        public virtual bool TestConnection() {
            // Any failure to open is reported as false rather than thrown. The finally block
            // closes the connection whether or not the open succeeded.
            IDbConnection conn = GetConnection();
            try {
                conn.Open();
                return true;
            } catch (System.Exception) {
                return false;
            } finally {
                conn.Close();
            }
        }


        #endregion

        #region Properties
        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <value>The host.</value>
        public virtual string Host {
            get {
                // A null or empty host falls back to localhost. The fallback is stored, so later
                // reads and connection strings use it.
                if (string.IsNullOrEmpty(_host)) {
                    _host = "localhost";
                }
                return _host;
            }
            set {
                _host = value;
            }
        }
        private string _host;

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public abstract int Port { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public abstract string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public virtual string Password { get; set; }

        /// <summary>
        /// Gets or sets the database.
        /// </summary>
        /// <value>The database.</value>
        public virtual string Database { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public abstract string Description { get; }


        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        public virtual IDbConnection Connection { get; protected set; }
        #endregion
    }
}
