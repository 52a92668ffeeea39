/*
 * Builds a MySQL connection string from a persister's Host, Port, UserName, Password and Database,
 * always in that order, and trims the final semicolon. For example,
 * Host=localhost;Port=3306;UserName=root;Password=;Database=shop.
 */
using System;
using System.Text;

namespace DBShardTools.Core {
    /// <summary>
    /// The MySql connection string builder
    /// </summary>
    public class MySqlConnectionStringBuilder : IConnectionStringBuilder {
        /// <summary>
        /// Builds the connection string.
        /// </summary>
        /// <param name="persister">The persister.</param>
        /// <returns></returns>
        public string BuildConnectionString(IPersister persister) {
            StringBuilder sb = new StringBuilder(50);


            sb.AppendFormat("Host={0};", persister.Host);
            sb.AppendFormat("Port={0};", persister.Port);
            sb.AppendFormat("UserName={0};", persister.UserName);
            sb.AppendFormat("Password={0};", persister.Password);
            sb.AppendFormat("Database={0};", persister.Database);

            // Five pairs are always appended, so this branch is always taken.
            if (sb.Length > 0) {
                return sb.ToString().TrimEnd(';');
            }

            return sb.ToString();
        }
    }
}
