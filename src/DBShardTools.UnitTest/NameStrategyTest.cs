/*
 * Checks that NameStrategy lists indexes 8 through 17 inclusive as base-16 numbers zero-padded to
 * three digits, so 17 becomes "011".
 */
using DBShardTools.Core;
using NUnit.Framework;

namespace DBShardTools.UnitTest
{
    [TestFixture]
    public class NameStrategyTest
    {
        [Test]
        public void TestGetTableNumbers()
        {
            INameStrategy nameStrategy = new NameStrategy(8, 17, 16, 3);
            Assert.AreEqual(new[] { "008", "009", "00a", "00b", "00c", "00d", "00e", "00f", "010", "011" }, nameStrategy.GetTableNumbers());
        }
    }
}
