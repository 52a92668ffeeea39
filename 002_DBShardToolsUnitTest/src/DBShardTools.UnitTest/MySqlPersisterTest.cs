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
            Console.WriteLine(tables[0]);
        }
    }
}
