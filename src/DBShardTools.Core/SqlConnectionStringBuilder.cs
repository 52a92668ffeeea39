/*
 * Builds a SQL Server connection string from a persister's values, putting host and port together
 * as "Data Source=host,port" and trimming the final semicolon. For example, Data
 * Source=localhost,1433;User Id=sa;Password=x;Initial Catalog=db.
 */
using System;
using System.Text;

namespace DBShardTools.Core {
    /// <summary>
    /// The SqlServer connection string builder
    /// </summary>
    public class SqlConnectionStringBuilder : IConnectionStringBuilder {
        /// <summary>
        /// Builds the connection string.
        /// </summary>
        /// <param name="persister">The persister.</param>
        /// <returns></returns>
        public string BuildConnectionString(IPersister persister) {
            StringBuilder sb = new StringBuilder(50);


            sb.AppendFormat("Data Source={0},{1};", persister.Host, persister.Port);
            sb.AppendFormat("User Id={0};", persister.UserName);
            sb.AppendFormat("Password={0};", persister.Password);
            sb.AppendFormat("Initial Catalog={0};", persister.Database);

            // Four pairs are always appended, so this branch is always taken.
            if (sb.Length > 0) {
                return sb.ToString().TrimEnd(';');
            }

            return sb.ToString();
        }
    }
}
