using System;

namespace DBShardTools.Core {
    /// <summary>
    /// Defines data persist behaviors
    /// </summary>
    public interface IPersister {
        /// <summary>
        /// Executes the no query.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <returns></returns>
        int ExecuteNoQuery(string commandText);

        /// <summary>
        /// Executes the no query bulky.
        /// </summary>
        /// <param name="allCommandText">All command text.</param>
        /// <returns>how many rows affected</returns>
        /// <exception cref="System.Exception">Throw any exception if some task failed</exception>
        int ExecuteNoQueryBulky(string[] allCommandText);

        /// <summary>
        /// Tests the connection.
        /// </summary>
        /// <returns>test result</returns>
        bool TestConnection();

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        string ConnectionString { get; }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>The host.</value>
        string Host { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        int Port { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        string Password { get; set; }

        /// <summary>
        /// Gets or sets the database.
        /// </summary>
        /// <value>The database.</value>
        string Database { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }

        /// <summary>
        /// Gets the create table ddl.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        string GetCreateTableDdl(string tableName);

        /// <summary>
        /// Gets the alter table ddl.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        string GetAlterTableDdl(string tableName);

        /// <summary>
        /// Gets the drop table DDL.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        string GetDropTableDdl(string tableName);

        /// <summary>
        /// Gets the tables.
        /// </summary>
        /// <returns></returns>
        string[] GetTables();
    }
}
