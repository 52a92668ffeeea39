/*
 * Applies one base DDL statement to every shard table: the name strategy supplies the suffixes,
 * format turns each suffix into a table name, and Utils rewrites the quoted name in the DDL. With
 * useTran false, each statement runs alone and a failure is reported but does not stop the rest.
 * With useTran true, all statements go to ExecuteNoQueryBulky as one batch, so the count is either
 * every table or zero. Progress and error text go only through the callback, and the return value
 * is false only when no table name can be parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBShardTools.Core {
    /// <summary>
    /// The impl of <see cref="IShardService"/>
    /// </summary>
    public class ShardService : IShardService {
        /// <summary>
        /// This persister runs every generated statement.
        /// </summary>
        private readonly IPersister _persister;
        /// <summary>
        /// The name strategy supplies the table suffixes; when it is null, the methods parse the
        /// DDL and return true but execute nothing and report no total.
        /// </summary>
        private readonly INameStrategy _nameStrategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShardService"/> class.
        /// </summary>
        /// <param name="nameStrategy">The name strategy.</param>
        /// <param name="persister">The persister.</param>
        public ShardService(INameStrategy nameStrategy,IPersister persister) {
            _nameStrategy = nameStrategy;
            _persister = persister;
        }

        /// <summary>
        /// Shards the table.
        /// </summary>
        /// <param name="tableDdl">The table DDL.</param>
        /// <param name="format">The format.</param>
        /// <param name="useTran">if set to <c>true</c> [use tran].</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        public bool ShardTable(string tableDdl, string format, bool useTran, Action<string> callback) {
            // The parser accepts only a name quoted with brackets or backticks; an unquoted name
            // yields an empty string and the call stops with false.
            string baseTableName = Utils.ParseTableNameFromCreateTableDdl(tableDdl);

            if (string.IsNullOrEmpty(baseTableName)) {
                callback("Invalid table name.");
                return false;
            }

            // The count tallies successful tables for the final total message.
            int count = 0;
            if (_nameStrategy != null) {
                string[] tableNumbers = _nameStrategy.GetTableNumbers();
                string tableName;
                string tableDdlTmp;

                if (!useTran) {
                    foreach (string i in tableNumbers) {
                        // The suffix fills the {0} placeholder; for example, format "order_{0}"
                        // with suffix "0a" gives "order_0a".
                        tableName = string.Format(format, i);

                        // Only the quoted name right after CREATE TABLE is replaced; the rest of
                        // the DDL is kept.
                        tableDdlTmp = Utils.ReplaceTableNameOfCreateTableDdl(tableDdl, tableName);

                        try {
                            _persister.ExecuteNoQuery(tableDdlTmp);
                            // The counter advances only after the statement runs without throwing.
                            count++;
                            callback(string.Format("Create table {0} completed.", tableName));
                        } catch (Exception ex) {
                            callback(ex.Message);
                            // The loop moves on after a failure, so one bad shard does not block
                            // the others.
                            continue;
                        }

                    }

                } else {
                    // Every statement is built first and then executed in one call, so a failure
                    // is reported once for the whole batch.
                    List<string> tableDdlList = new List<string>();
                    foreach (string i in tableNumbers) {
                        tableName = string.Format(format, i);

                        tableDdlTmp = Utils.ReplaceTableNameOfCreateTableDdl(tableDdl, tableName);

                        tableDdlList.Add(tableDdlTmp);
                    }

                    try {
                        _persister.ExecuteNoQueryBulky(tableDdlList.ToArray());
                        // The count is set only when the whole batch succeeds; on failure it stays
                        // 0.
                        count = tableNumbers.Length;
                    } catch (Exception ex) {
                        callback(ex.Message);
                    }

                }

                // The total is reported whichever path ran, even when it is 0.
                callback(string.Format("Total {0} tables create completed.", count));
            }

            // True means the base DDL could be parsed, not that any table was created.
            return true;
        }

        /// <summary>
        /// Alters the table.
        /// </summary>
        /// <param name="tableDdl">The table DDL.</param>
        /// <param name="format">The format.</param>
        /// <param name="useTran">if set to <c>true</c> [use tran].</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        public bool AlterTable(string tableDdl, string format, bool useTran, Action<string> callback) {
            // The parse must match ALTER TABLE followed by a bracketed or backticked name.
            string baseTableName = Utils.ParseTableNameFromAlterTableDdl(tableDdl);

            if (string.IsNullOrEmpty(baseTableName)) {
                callback("Invalid table name.");
                return false;
            }

            int count = 0;
            if (_nameStrategy != null) {
                string[] tableNumbers = _nameStrategy.GetTableNumbers();
                string tableName;
                string tableDdlTmp;
                if (!useTran) {
                    foreach (string i in tableNumbers) {
                        tableName = string.Format(format, i);

                        // Only the quoted name after ALTER TABLE changes, so the same column
                        // changes reach every shard.
                        tableDdlTmp = Utils.ReplaceTableNameOfAlterTableDdl(tableDdl, tableName);

                        try {
                            _persister.ExecuteNoQuery(tableDdlTmp);
                            count++;
                            callback(string.Format("Alter table {0} completed.", tableName));
                        } catch (Exception ex) {
                            // Unlike ShardTable there is no explicit continue, but the loop still
                            // goes on to the next suffix.
                            callback(ex.Message);
                        }

                    }
                } else {
                    List<string> tableDdlList = new List<string>();
                    foreach (string i in tableNumbers) {
                        tableName = string.Format(format, i);

                        tableDdlTmp = Utils.ReplaceTableNameOfAlterTableDdl(tableDdl, tableName);

                        tableDdlList.Add(tableDdlTmp);
                    }

                    try {
                        _persister.ExecuteNoQueryBulky(tableDdlList.ToArray());
                        // The count is the number of suffixes only after the whole batch succeeds.
                        count = tableNumbers.Length;
                    } catch (Exception ex) {
                        callback(ex.Message);
                    }
                }

                callback(string.Format("Total {0} tables alter completed.", count));
            }

            // True even when every shard failed; failures appear only in callback messages.
            return true;
        }

        /// <summary>
        /// Drops the table.
        /// </summary>
        /// <param name="tableDdl">The table DDL.</param>
        /// <param name="format">The format.</param>
        /// <param name="useTran">if set to <c>true</c> [use tran].</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        public bool DropTable(string tableDdl, string format, bool useTran, Action<string> callback) {
            // The parse must match DROP TABLE followed by a quoted name.
            string baseTableName = Utils.ParseTableNameFromDropTableDdl(tableDdl);

            if (string.IsNullOrEmpty(baseTableName)) {
                callback("Invalid table name.");
                return false;
            }

            int count = 0;
            if (_nameStrategy != null) {
                string[] tableNumbers = _nameStrategy.GetTableNumbers();
                string tableName;
                string tableDdlTmp;
                if (!useTran) {
                    foreach (string i in tableNumbers) {
                        tableName = string.Format(format, i);

                        // Each shard's DROP statement is the base DDL with only the quoted name
                        // swapped.
                        tableDdlTmp = Utils.ReplaceTableNameOfDropTableDdl(tableDdl, tableName);

                        try {
                            _persister.ExecuteNoQuery(tableDdlTmp);
                            count++;
                            callback(string.Format("Drop table {0} completed.", tableName));
                        } catch (Exception ex) {
                            callback(ex.Message);
                        }

                    }
                } else {
                    List<string> tableDdlList = new List<string>();
                    foreach (string i in tableNumbers) {
                        tableName = string.Format(format, i);

                        tableDdlTmp = Utils.ReplaceTableNameOfDropTableDdl(tableDdl, tableName);

                        tableDdlList.Add(tableDdlTmp);
                    }

                    try {
                        _persister.ExecuteNoQueryBulky(tableDdlList.ToArray());
                        // Zero tables are counted dropped unless the whole batch succeeds.
                        count = tableNumbers.Length;
                    } catch (Exception ex) {
                        callback(ex.Message);
                    }
                }

                // The total is reported whether the statements ran one by one or as a batch.
                callback(string.Format("Total {0} tables drop completed.", count));
            }

            return true;
        }
    }
}
