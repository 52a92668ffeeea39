/*
 * Integration tests that run ShardService against a live MySQL database whose bklog schema must
 * already hold an operationlog table. SetUp builds a fresh service for shards 01 to 03 before each
 * test, and TearDown drops those three tables after it, so no test sees another test's shards.
 * Each test collects the service's messages in a list and checks both the return value and the
 * final summary line.
 */
using DBShardTools.Core;
using NUnit.Framework;
using System.Collections.Generic;
using System.Linq;

namespace DBShardTools.UnitTest
{
    [TestFixture]
    public class ShardServiceTest
    {
        private const string Format = "shardtest_{0}";
        private static readonly string[] Shards = { "shardtest_01", "shardtest_02", "shardtest_03" };
        private IPersister persister;
        private IShardService shardService;
        private List<string> messages;

        [SetUp]
        public void SetUp()
        {
            persister = new MySqlPersister { UserName = "root", Password = "root", Database = "bklog" };
            // Indexes 1 to 3 in base 10 with width 2 give "01", "02" and "03", which through
            // Format match the Shards array.
            shardService = new ShardService(new NameStrategy(1, 3, 10, 2), persister);
            messages = new List<string>();
        }

        [TearDown]
        public void DropShards()
        {
            foreach (string table in Shards)
            {
                persister.ExecuteNoQuery("DROP TABLE IF EXISTS `" + table + "`");
            }
        }

        private void CreateShards()
        {
            foreach (string table in Shards)
            {
                persister.ExecuteNoQuery("CREATE TABLE `" + table + "` LIKE `operationlog`");
            }
        }

        [Test]
        public void TestShardTable()
        {
            string ddl = persister.GetCreateTableDdl("operationlog");
            Assert.IsTrue(shardService.ShardTable(ddl, Format, true, messages.Add));
            Assert.That(persister.GetTables(), Is.SupersetOf(Shards));
            Assert.AreEqual(new[] { "Total 3 tables create completed." }, messages);

            // Running the same create again still returns true, but the existing tables produce an
            // "already exists" message and a zero count.
            Assert.IsTrue(shardService.ShardTable(ddl, Format, true, messages.Add));
            StringAssert.Contains("already exists", messages[1]);
            Assert.AreEqual("Total 0 tables create completed.", messages.Last());
        }

        [Test]
        public void TestUnquotedTableNameIsInvalid()
        {
            // DDL whose table name isn't in backticks is refused by all three operations, each
            // returning false and adding one message.
            Assert.IsFalse(shardService.ShardTable("CREATE TABLE operationlog (Id int)", Format, false, messages.Add));
            Assert.IsFalse(shardService.AlterTable("ALTER TABLE operationlog ADD COLUMN Extra int", Format, false, messages.Add));
            Assert.IsFalse(shardService.DropTable("DROP TABLE operationlog", Format, false, messages.Add));
            Assert.AreEqual(new[] { "Invalid table name.", "Invalid table name.", "Invalid table name." }, messages);
        }

        [Test]
        public void TestAlterTable()
        {
            CreateShards();
            // The alter runs without a transaction, and the new column is checked by reading back
            // each shard's CREATE statement.
            Assert.IsTrue(shardService.AlterTable(persister.GetAlterTableDdl("operationlog") + " ADD COLUMN `Extra` int", Format, false, messages.Add));
            foreach (string table in Shards)
            {
                StringAssert.Contains("`Extra`", persister.GetCreateTableDdl(table));
            }
            Assert.AreEqual("Total 3 tables alter completed.", messages.Last());
        }

        [Test]
        public void TestDropTable()
        {
            CreateShards();
            Assert.IsTrue(shardService.DropTable(persister.GetDropTableDdl("operationlog"), Format, true, messages.Add));
            Assert.That(persister.GetTables().Intersect(Shards), Is.Empty);
            Assert.AreEqual(new[] { "Total 3 tables drop completed." }, messages);
        }
    }
}
