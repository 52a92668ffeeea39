/*
 * Integration test that creates, alters and drops sqltest shards through SqlPersister, using
 * bracket-quoted table names. The finally block drops all three possible shards whatever the
 * outcome, so a failed assertion doesn't leave tables behind for the next run.
 */
using DBShardTools.Core;
using NUnit.Framework;
using System.Collections.Generic;
using System.Linq;

namespace DBShardTools.UnitTest
{
    /// <summary>
    /// Runs on the SQL Server stand-in (stubs/SqlServerStandIn) that .ci/run starts on localhost:1433.
    /// </summary>
    [TestFixture]
    public class SqlPersisterTest
    {
        [Test]
        public void TestShardTablesOnSqlServer()
        {
            IPersister persister = new SqlPersister { Host = "localhost", Password = "", Database = "bklog" };
            Assert.IsTrue(persister.TestConnection());
            try
            {
                ShardTablesOnSqlServer(persister);
            }
            finally
            {
                persister.ExecuteNoQuery("DROP TABLE IF EXISTS [sqltest_00]; DROP TABLE IF EXISTS [sqltest_01]; DROP TABLE IF EXISTS [sqltest_02]");
            }
        }

        private static void ShardTablesOnSqlServer(IPersister persister)
        {

            var messages = new List<string>();
            // Indexes 1 and 2 create sqltest_01 and sqltest_02 first, so the next call over
            // indexes 0 to 2 runs into tables that already exist.
            Assert.IsTrue(new ShardService(new NameStrategy(1, 2, 10, 2), persister).ShardTable("CREATE TABLE [sqltest] ([Id] int NOT NULL)", "sqltest_{0}", true, messages.Add));
            Assert.AreEqual("Total 2 tables create completed.", messages.Last());

            // sqltest_00 is created, then sqltest_01 fails: the whole transaction is rolled back
            IShardService shardService = new ShardService(new NameStrategy(0, 2, 10, 2), persister);
            Assert.IsTrue(shardService.ShardTable("CREATE TABLE [sqltest] ([Id] int NOT NULL)", "sqltest_{0}", true, messages.Add));
            StringAssert.Contains("already exists", messages[messages.Count - 2]);
            Assert.AreEqual("Total 0 tables create completed.", messages.Last());

            messages.Clear();
            // Without a transaction the alter keeps going after a failure: sqltest_00 is missing
            // because of the rollback, yet sqltest_01 and sqltest_02 are altered and the call
            // still returns true.
            Assert.IsTrue(shardService.AlterTable("ALTER TABLE [sqltest] ADD [Name] int", "sqltest_{0}", false, messages.Add));
            StringAssert.Contains("no such table: sqltest_00", messages[0]);
            Assert.AreEqual(new[] { "Alter table sqltest_01 completed.", "Alter table sqltest_02 completed.", "Total 2 tables alter completed." }, messages.Skip(1));

            // Drops only the two shards created at the start; messages is not cleared, so only the
            // last line is checked.
            Assert.IsTrue(new ShardService(new NameStrategy(1, 2, 10, 2), persister).DropTable("DROP TABLE [sqltest]", "sqltest_{0}", true, messages.Add));
            Assert.AreEqual("Total 2 tables drop completed.", messages.Last());
        }
    }
}
