namespace DBShardTools.Core {
    /// <summary>
    /// The type of operate
    /// </summary>
    public enum OperateType {
        /// <summary>
        /// Create a shard table
        /// </summary>
        CreateShardTable,
        /// <summary>
        /// Alter a shard table
        /// </summary>
        AlterShardTable,
        /// <summary>
        /// Drop a shard table
        /// </summary>
        DropShardTable,
        /// <summary>
        /// Invalid operate
        /// </summary>
        NotDefined = 99
    }
}
