/*
 * Checks that each database kind's builder turns a persister's host, port, credentials and
 * database into that driver's connection-string format. The persister only carries the values, and
 * the builder reads them.
 */
using DBShardTools.Core;
using NUnit.Framework;

namespace DBShardTools.UnitTest
{
    [TestFixture]
    public class ConnectionStringBuilderTest
    {
        [Test]
        public void TestMySqlConnectionStringBuilder()
        {
            IPersister persister = new MySqlPersister();
            persister.Host = "localhost";
            persister.UserName = "root";
            persister.Password = "root";
            persister.Database = "bklog";
            persister.Port = 3306;

            IConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            // The MySQL format uses separate keys, in the order Host, Port, UserName, Password,
            // Database.
            Assert.AreEqual("Host=localhost;Port=3306;UserName=root;Password=root;Database=bklog", builder.BuildConnectionString(persister));
        }

        [Test]
        public void TestSqlConnectionStringBuilder()
        {
            IPersister persister = new SqlPersister();
            persister.Host = "localhost";
            persister.UserName = "sa";
            persister.Password = "";
            persister.Database = "bklog";
            persister.Port = 1433;

            IConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // The SQL Server format joins host and port with a comma in Data Source, as in
            // "localhost,1433". Password still appears as a key when it has no value.
            Assert.AreEqual("Data Source=localhost,1433;User Id=sa;Password=;Initial Catalog=bklog", builder.BuildConnectionString(persister));
        }
    }
}
