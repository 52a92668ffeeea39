/*
 * Runs integration tests for the MySQL persister against a live server that holds the bklog
 * database and accepts root/root. The tests cover schema reads, the connection check, single
 * statements and batch statements.
 */
using DBShardTools.Core;
using NUnit.Framework;
using System;

namespace DBShardTools.UnitTest
{
    [TestFixture]
    public class MySqlPersisterTest
    {
        [Test]
        public void TestGetCreateTableDdl()
        {
            IPersister persister = new MySqlPersister();
            persister.UserName = "root";
            persister.Password = "root";
            persister.Database = "bklog";
            string ddl = persister.GetCreateTableDdl("operationlog");
            Assert.That(ddl, Is.Not.Null.And.Not.Empty);
            Console.WriteLine(ddl);
        }

        [Test]
        public void TestGetTables()
        {
            IPersister persister = new MySqlPersister();
            persister.UserName = "root";
            persister.Password = "root";
            persister.Database = "bklog";
            string[] tables = persister.GetTables();
            Assert.IsNotNull(tables);
            // Assumes bklog holds at least one table, since indexing an empty array would throw.
            Console.WriteLine(tables[0]);
        }

        private static IPersister NewPersister()
        {
            return new MySqlPersister { UserName = "root", Password = "root", Database = "bklog" };
        }

        [Test]
        public void TestGetCreateTableDdlOfMissingTable()
        {
            // A missing table gives an empty string rather than an exception.
            Assert.AreEqual(string.Empty, NewPersister().GetCreateTableDdl("nosuchtable"));
        }

        [Test]
        public void TestTestConnection()
        {
            IPersister persister = NewPersister();
            Assert.IsTrue(persister.TestConnection());
            persister.Password = "wrong";
            // A bad password makes the check return false instead of throwing.
            Assert.IsFalse(persister.TestConnection());
        }

        [Test]
        public void TestExecuteNoQueryBulkyRollsBack()
        {
            IPersister persister = NewPersister();
            // Clears any table left by an earlier aborted run before the table is recreated.
            persister.ExecuteNoQuery("DROP TABLE IF EXISTS bulkytest");
            // InnoDB is required because MySQL's MyISAM engine ignores transactions, and the
            // rollback check below would then see three rows.
            persister.ExecuteNoQuery("CREATE TABLE bulkytest (Id int) ENGINE=InnoDB");
            try
            {
                // The result is the total of rows affected across the batch: 1 + 1 = 2.
                Assert.AreEqual(2, persister.ExecuteNoQueryBulky(new[] { "INSERT INTO bulkytest VALUES (1)", "INSERT INTO bulkytest VALUES (2)" }));
                // The second statement fails, and the exception message names the missing table.
                Assert.That(() => persister.ExecuteNoQueryBulky(new[] { "INSERT INTO bulkytest VALUES (3)", "INSERT INTO nosuchtable VALUES (4)" }),
                    Throws.Exception.With.Message.Contains("nosuchtable"));
                // Deleting exactly 2 rows shows that row 3, inserted earlier in the failed batch,
                // was rolled back.
                Assert.AreEqual(2, persister.ExecuteNoQuery("DELETE FROM bulkytest"));
            }
            finally
            {
                persister.ExecuteNoQuery("DROP TABLE bulkytest");
            }
        }
    }
}
