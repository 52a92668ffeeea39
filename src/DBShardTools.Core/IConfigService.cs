using System;

namespace DBShardTools.Core {
    /// <summary>
    /// Defines config service for operating the config db
    /// </summary>
    public interface IConfigService {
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
        bool AddConnection(string name, string databaseType, string host, int port, string database, string userName, string password);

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
        bool SaveConnection(string name, string databaseType, string host, int port, string database, string userName, string password);

        /// <summary>
        /// Determines whether [is connection exists] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        bool IsConnectionExists(string name);

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        IConnection GetConnection(string name);


        /// <summary>
        /// Gets the connections.
        /// </summary>
        /// <returns></returns>
        IConnection[] GetConnections();
    }
}
