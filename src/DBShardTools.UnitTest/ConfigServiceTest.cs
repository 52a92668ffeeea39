/*
 * Checks the configuration service against a SQLite store that the fixture empties once before any
 * test runs. Every test builds its own ConfigService, but all of them share the stored rows for
 * the whole run. Some tests read the "Test" connection without creating it, so they depend on an
 * earlier add or save test having stored it.
 */
using DBShardTools.Core;
using NUnit.Framework;
using System;
using System.Data.SQLite;
using System.IO;

namespace DBShardTools.UnitTest
{
    [TestFixture]
    public class ConfigServiceTest
    {
        /// <summary>
        /// Runs once per fixture, so rows saved by one test remain visible to later tests.
        /// File.Delete does not throw when the file is absent.
        /// </summary>
        [OneTimeSetUp]
        public void StartFromNewConfigDb()
        {
            File.Delete("Config.db");
        }

        [Test]
        public void TestAddConnection()
        {
            IConfigService configService = new ConfigService();
            // Two different names are added, so both inserts are expected to succeed.
            Assert.IsTrue(configService.AddConnection("Test", "MySql", "localhost", 3306, "bklog", "root", "root"));
            Assert.IsTrue(configService.AddConnection("Test2", "MySql", "localhost", 3306, "bklog", "root", "root"));
        }

        [Test]
        public void TestSaveConnection()
        {
            IConfigService configService = new ConfigService();
            Assert.IsTrue(configService.SaveConnection("Test", "MySql", "localhost", 3306, "bklog", "root", "root"));
        }

        [Test]
        public void TestIsConnectionExists()
        {
            IConfigService configService = new ConfigService();
            // Only passes if an earlier test in this run saved "Test", because this test creates
            // nothing itself.
            Assert.IsTrue(configService.IsConnectionExists("Test"));
        }

        [Test]
        public void TestGetConnection()
        {
            IConfigService configService = new ConfigService();
            // Also depends on "Test" from an earlier test, because a null result fails the
            // assertion.
            var conn = configService.GetConnection("Test");
            Assert.IsNotNull(conn);
            Console.WriteLine("Id:{0},Name:{1}", conn.Id, conn.Name);

        }

        [Test]
        public void TestGetConnections()
        {
            IConfigService configService = new ConfigService();
            var conns = configService.GetConnections();
            Assert.IsNotNull(conns);
            Console.WriteLine(conns.Length);
        }

        [Test]
        public void TestSaveConnectionUpdatesExisting()
        {
            IConfigService configService = new ConfigService();
            // Saving the same name twice must overwrite the existing row rather than fail. Every
            // stored field changes between the two calls.
            Assert.IsTrue(configService.SaveConnection("Update", "MySql", "localhost", 3306, "bklog", "root", "root"));
            Assert.IsTrue(configService.SaveConnection("Update", "Sql", "otherhost", 1433, "other", "sa", "secret"));
            IConnection conn = configService.GetConnection("Update");
            // NUnit compares arrays element by element, so each field is checked against the
            // second save.
            Assert.AreEqual(new object[] { "Sql", "otherhost", 1433, "other", "sa", "secret" },
                new object[] { conn.DatabaseType, conn.Host, conn.Port, conn.Database, conn.UserName, conn.Password });
        }

        [Test]
        public void TestSaveConnectionProtectsPassword()
        {
            IConfigService configService = new ConfigService();
            Assert.IsTrue(configService.SaveConnection("Protected", "MySql", "localhost", 3306, "bklog", "root", "secret"));
            using (SQLiteConnection conn = new SQLiteConnection(ConfigService.ConnectionString))
            {
                conn.Open();
                // Reads the raw column directly and bypasses the service, so the check sees
                // exactly what was stored.
                SQLiteCommand cmd = new SQLiteCommand("select Password from Connection where Name='Protected'", conn);
                Assert.AreNotEqual("secret", cmd.ExecuteScalar());
            }
            // The stored value differs from the plain text, yet the service returns "secret", so
            // reading must reverse whatever saving applied.
            Assert.AreEqual("secret", configService.GetConnection("Protected").Password);
        }
    }
}
