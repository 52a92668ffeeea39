using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace DBShardTools.Core {
    /// <summary>
    /// The tools collection
    /// </summary>
    public class Utils {

        /// <summary>
        /// Parses the name of the table from create table DDL.
        /// </summary>
        /// <param name="createTableDdl">The create table DDL.</param>
        /// <returns></returns>
        public static string ParseTableNameFromCreateTableDdl(string createTableDdl) {
            // Matches only a name in brackets or backticks directly after CREATE TABLE. "CREATE
            // TABLE [user] (...)" gives "user". The lazy group stops at the first closing quote,
            // so "[dbo].[user]" gives "dbo".
            Regex rexp = new Regex(@"CREATE\s+TABLE\s+[\[`](?<TableName>.*?)[\]`].*", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match match = rexp.Match(createTableDdl);
            // When nothing matches, the named group still exists with an empty Value. Failure
            // therefore comes back as an empty string, which callers catch with IsNullOrEmpty.
            if (match != null && match.Groups.Count > 0 && match.Groups["TableName"] != null) {
                return match.Groups["TableName"].Value;
            }

            return null;
        }

        /// <summary>
        /// Replaces the name of the table name.
        /// </summary>
        /// <param name="createTableDdl">The create table DDL.</param>
        /// <param name="newTableName">New name of the table.</param>
        /// <returns></returns>
        public static string ReplaceTableNameOfCreateTableDdl(string createTableDdl, string newTableName) {
            // Keeps the text up to the opening quote and everything from the closing quote on,
            // with the original quote characters, and puts newTableName between them. Singleline
            // lets the last group run to the end of the text, so only the first table name is
            // rewritten.
            Regex rexp = new Regex(@"(CREATE\s+TABLE\s+[\[`])(.*?)([\]`].*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return rexp.Replace(createTableDdl, "$1" + newTableName + "$3");
        }

        /// <summary>
        /// Parses the name of the table from DROP table DDL.
        /// </summary>
        /// <param name="dropTableDdl">The DROP table DDL.</param>
        /// <returns></returns>
        public static string ParseTableNameFromDropTableDdl(string dropTableDdl) {
            // Same matching rules as the CREATE TABLE form. "DROP TABLE IF EXISTS `t`" does not
            // match, because the quote must directly follow TABLE and whitespace.
            Regex rexp = new Regex(@"DROP\s+TABLE\s+[\[`](?<TableName>.*?)[\]`].*", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match match = rexp.Match(dropTableDdl);
            if (match != null && match.Groups.Count > 0 && match.Groups["TableName"] != null) {
                return match.Groups["TableName"].Value;
            }

            return null;
        }

        /// <summary>
        /// Replaces the name of the table name.
        /// </summary>
        /// <param name="dropTableDdl">The DROP table DDL.</param>
        /// <param name="newTableName">New name of the table.</param>
        /// <returns></returns>
        public static string ReplaceTableNameOfDropTableDdl(string dropTableDdl, string newTableName) {
            // Rewrites only the first quoted name after DROP TABLE, keeping the rest of the
            // statement unchanged.
            Regex rexp = new Regex(@"(DROP\s+TABLE\s+[\[`])(.*?)([\]`].*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return rexp.Replace(dropTableDdl, "$1" + newTableName + "$3");
        }



        /// <summary>
        /// Parses the name of the table from ALTER table DDL.
        /// </summary>
        /// <param name="alterTableDdl">The ALTER table DDL.</param>
        /// <returns></returns>
        public static string ParseTableNameFromAlterTableDdl(string alterTableDdl) {
            // Same matching rules as the CREATE TABLE form, so only the quoted name right after
            // ALTER TABLE is returned.
            Regex rexp = new Regex(@"ALTER\s+TABLE\s+[\[`](?<TableName>.*?)[\]`].*", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match match = rexp.Match(alterTableDdl);
            if (match != null && match.Groups.Count > 0 && match.Groups["TableName"] != null) {
                return match.Groups["TableName"].Value;
            }

            return null;
        }

        /// <summary>
        /// Replaces the name of the table name.
        /// </summary>
        /// <param name="alterTableDdl">The ALTER table DDL.</param>
        /// <param name="newTableName">New name of the table.</param>
        /// <returns></returns>
        public static string ReplaceTableNameOfAlterTableDdl(string alterTableDdl, string newTableName) {
            // Rewrites only the first quoted name after ALTER TABLE, so names in the rest of the
            // statement are left unchanged.
            Regex rexp = new Regex(@"(ALTER\s+TABLE\s+[\[`])(.*?)([\]`].*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return rexp.Replace(alterTableDdl, "$1" + newTableName + "$3");
        }

    }
}
