namespace DBShardTools.Core {
    /// <summary>
    /// Defines build connection string of persister
    /// </summary>
    public interface IConnectionStringBuilder {

        /// <summary>
        /// Builds the connection string.
        /// </summary>
        /// <param name="persister">The persister.</param>
        /// <returns></returns>
        string BuildConnectionString(IPersister persister);
    }
}
