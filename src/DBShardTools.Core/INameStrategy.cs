namespace DBShardTools.Core {
    /// <summary>
    /// To provide table name strategy to partition table.
    /// </summary>
    public interface INameStrategy {
        /// <summary>
        /// Get all numbers of table partition
        /// </summary>
        /// <returns></returns>
        string[] GetTableNumbers();
    }
}
