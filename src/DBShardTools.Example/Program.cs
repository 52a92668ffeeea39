/*
 * Command-line entry point with two modes: "save" stores a named connection through ConfigService
 * and prints every saved connection, while any other 8- or 9-argument call loads a saved
 * connection, copies it onto the matching persister, checks that it can connect, and runs one
 * create, alter or drop over a range of shard tables through ShardService. Each failure path it
 * checks prints a message and returns 1.
 */
using System;
using System.Linq;
using DBShardTools.Core;

namespace DBShardTools.Example {
    /// <summary>
    /// An example caller: saves a connection, then shards a table through it
    /// </summary>
    public class Program {
        /// <summary>
        /// Runs the example.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>0 on success, else 1</returns>
        public static int Main(string[] args) {
            IConfigService configService = new ConfigService();

            // Exactly eight arguments starting with "save" select the save mode, and args[4] is
            // the port, which must parse as an integer.
            if (args.Length == 8 && args[0] == "save") {
                configService.SaveConnection(args[1], args[2], args[3], int.Parse(args[4]), args[5], args[6], args[7]);
                foreach (IConnection c in configService.GetConnections()) {
                    Console.WriteLine("{0}, {1}, {2}:{3}/{4}", c.Name, c.DatabaseType, c.Host, c.Port, c.Database);
                }
                return 0;
            }

            // Accepts eight arguments, or nine when the last one is literally "tran"; for example,
            // a ninth argument "yes" prints the usage.
            if (args.Length != 8 && !(args.Length == 9 && args[8] == "tran")) {
                Console.WriteLine("Usage: save <name> <databaseType> <host> <port> <database> <userName> <password>");
                Console.WriteLine("   or: <name> <operate> <format> <startIndex> <endIndex> <toBase> <totalWidth> <ddl> [tran]");
                return 1;
            }

            IConnection connection = configService.GetConnection(args[0]);
            if (connection == null) {
                Console.WriteLine("No connection named {0}.", args[0]);
                return 1;
            }

            // The persister is chosen by comparing its Name with the saved DatabaseType as an
            // exact, case-sensitive string, and the first match wins.
            IPersister persister = new IPersister[] { new MySqlPersister(), new SqlPersister() }.FirstOrDefault(p => p.Name == connection.DatabaseType);
            if (persister == null) {
                Console.WriteLine("Unknown database type {0}.", connection.DatabaseType);
                return 1;
            }
            persister.Host = connection.Host;
            persister.Port = connection.Port;
            persister.UserName = connection.UserName;
            persister.Password = connection.Password;
            persister.Database = connection.Database;

            if (!persister.TestConnection()) {
                Console.WriteLine("Can't connect to {0}:{1}/{2}.", persister.Host, persister.Port, persister.Database);
                return 1;
            }

            // args[3] to args[6] become the start index, end index, base and width of the shard
            // numbers; the count check above doesn't check that they are integers, so int.Parse
            // can throw here.
            IShardService shardService = new ShardService(new NameStrategy(int.Parse(args[3]), int.Parse(args[4]), int.Parse(args[5]), int.Parse(args[6])), persister);
            bool useTran = args.Length == 9;
            OperateType operate;
            // Any text that isn't an OperateType name, such as a misspelling, becomes NotDefined
            // and falls to the default case.
            if (!Enum.TryParse(args[1], out operate)) {
                operate = OperateType.NotDefined;
            }
            bool result;
            switch (operate) {
                case OperateType.CreateShardTable:
                    // args[7] is the DDL and args[2] is the table-name format, while
                    // Console.WriteLine receives each progress or error message.
                    result = shardService.ShardTable(args[7], args[2], useTran, Console.WriteLine);
                    break;
                case OperateType.AlterShardTable:
                    result = shardService.AlterTable(args[7], args[2], useTran, Console.WriteLine);
                    break;
                case OperateType.DropShardTable:
                    result = shardService.DropTable(args[7], args[2], useTran, Console.WriteLine);
                    break;
                default:
                    Console.WriteLine("Unknown operate {0}.", args[1]);
                    return 1;
            }

            return result ? 0 : 1;
        }
    }
}
