using System;

namespace DBShardTools.Core {
    /// <summary>
    /// Defines shard service
    /// </summary>
    public interface IShardService {
        /// <summary>
        /// Shards the table.
        /// </summary>
        /// <param name="tableDdl">The table DDL.</param>
        /// <param name="format">The format.</param>
        /// <param name="useTran">if set to <c>true</c> [use tran].</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool ShardTable(string tableDdl, string format, bool useTran, Action<string> callback);

        /// <summary>
        /// Alters the table.
        /// </summary>
        /// <param name="tableDdl">The table DDL.</param>
        /// <param name="format">The format.</param>
        /// <param name="useTran">if set to <c>true</c> [use tran].</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool AlterTable(string tableDdl, string format, bool useTran, Action<string> callback);

        /// <summary>
        /// Drops the table.
        /// </summary>
        /// <param name="tableDdl">The table DDL.</param>
        /// <param name="format">The format.</param>
        /// <param name="useTran">if set to <c>true</c> [use tran].</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        bool DropTable(string tableDdl, string format, bool useTran, Action<string> callback);
    }
}
